using System;
using System.Net;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Asks for new proxy credentials when a proxy requires authentication, and hands them to every client.
    /// </summary>
    public interface ICoreProxyAuthenticator
    {
        event EventHandler<ProxyCredentialsUpdatedEventArgs> ProxyCredentialsUpdated;

        /// <summary>
        /// Returns the new proxy info; storing it is a separate step through
        /// PersistProxyCredentialsAsync.
        /// </summary>
        Task<CoreProxyAuthenticator.ProxyInfo> HandleProxyAuthenticationRequiredAsync(Uri requestUri, IWebProxy proxy);

        Task PersistProxyCredentialsAsync(CoreProxyAuthenticator.ProxyInfo info);
    }
}
