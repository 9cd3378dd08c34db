/*
 * Low-level server calls: connectivity and proxy profile checks, client and proxy setup, and a
 * generic download of a URL into an output stream.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Communication
{
    public interface ICommunicationServiceBase
    {
        Task CheckServerConnectivityAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task CheckProxyProfileAsync(ProxyProfile proxyProfile, CancellationToken cancellationToken = default(CancellationToken));
        Task InitializeClientAndProxyAsync();
        /// <summary>
        /// configureRequest can adjust the outgoing HttpRequestMessage, and suggestedFileName is a
        /// Ref holder that can receive a file name; both default to null.
        /// </summary>
        Task DownloadAsync(string url, Stream outputStream, Action<HttpRequestMessage> configureRequest = null, Ref<string> suggestedFileName = null, IProgress<TransferProgress> progress = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
