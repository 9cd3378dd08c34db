/*
 * Internal contract of the HTTP service layer. Callers build a request with CreateHttpRequest and
 * send it with one of the send or response methods, passing a ParseError that turns a failed
 * response into the exception to throw. Downloads take a request factory plus resumption data and
 * return a DownloadResponseMessage, whose body DownloadAsync then copies to a stream.
 * SetupUploadRequest prepares an upload request from an input stream and a start offset.
 */
using ZenvoTro.Communication.DTO;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Util;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Communication.CommunicationServices
{
    /// <summary>
    /// Receives the error body text, the HTTP status and the caught exception, and returns the
    /// exception the caller should see.
    /// </summary>
    public delegate Exception ParseError(string responseErrorBody, HttpStatusCode httpStatusCode, Exception originalException);

    public interface ICommunicationServiceBaseInternal : ICommunicationServiceBase
    {
        JsonSerializerSettings SerializerSettings { get; }
        Task<TResponse> GetResponseAsync<TResponse>(HttpRequestMessage request, ParseError parseError, CancellationToken cancellationToken = default);
        /// <summary>
        /// With the default ResponseContentRead, the whole body is buffered before the task
        /// completes; pass ResponseHeadersRead to stream large bodies.
        /// </summary>
        Task<HttpResponseMessage> GetResponseMessageAsync(HttpRequestMessage request, ParseError parseError, bool suppressDefaultErrorHandling = false, Ref<TimeSpan> delayBeforeRetry = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes a factory rather than a request because HttpClient will not send the same
        /// HttpRequestMessage twice. The default resumptionInfo is offset 0 with a null ETag.
        /// </summary>
        Task<DownloadResponseMessage> GetDownloadResponseMessageAsync(Func<HttpRequestMessage> httpRequest, ParseError parseError, (long offset, string headerETag) resumptionInfo = default,
            CancellationToken cancellationToken = default);
        Task DownloadAsync(HttpResponseMessage response, Stream outputStream, IProgress<TransferProgress> progress = null, CancellationToken cancellationToken = default);
        HttpRequestMessage SetupUploadRequest(Stream inputStream, HttpRequestMessage httpRequest, long offset, IProgress<TransferProgress> progress = null, CancellationToken cancellationToken = default);
        Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request, ParseError parseError, bool suppressDefaultErrorHandling = false, Ref<TimeSpan> delayBeforeRetry = null, CancellationToken cancellationToken = default)
            where TResponse : class, IDTO;
        Task SendAsync(IRequest request, ParseError parseError, CancellationToken cancellationToken = default);
        HttpRequestMessage CreateHttpRequest(IRequest request);
        HttpRequestMessage CreateHttpRequest(HttpMethod method, string requestUri);
    }

}
