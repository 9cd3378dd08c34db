/*
 * Declares how the proxy profile in the server settings is read and turned into the IWebProxy the
 * clients use. The get and check methods take a destination URI for an auto-configured proxy and a
 * callback that tries a candidate proxy under a cancellation token.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Turns the proxy profile of the settings into the proxy the clients use.
    /// </summary>
    public interface IProxyInitializationService
    {
        /// <summary>
        /// Receives an existing proxy and the base URI, rather than returning a new proxy.
        /// </summary>
        void ConfigureSystemOrAutoProxy(IReadOnlyServerSettingsProvider serverSettingsProvider, IWebProxy proxy, Uri baseUri);

        ProxyProfile GetProfileFromSettings(IReadOnlyServerSettingsProvider serverSettingsProvider);

        Task<IWebProxy> GetProxyFromProfileAsync(ProxyProfile proxyProfile, Uri destinationUriForAutoConfigProxy, Func<IWebProxy, CancellationToken, Task> checkAutoConfigProxy, CancellationToken cancellationToken = default);

        Task<IWebProxy> CheckProxyProfileAsync(ProxyProfile proxyProfile, Uri destinationUriForAutoConfigProxy, Func<IWebProxy, CancellationToken, Task> checkProxy, CancellationToken cancellationToken = default);
    }
}
