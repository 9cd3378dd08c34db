using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// Retry threshold is target_lifetime/4 + 16, e.g. a lifetime of 3600 gives 916.
    /// </summary>
    public interface IOAuthAuthenticationProvider
    {
        string Scheme { get; }

        /// <summary>
        /// Checked per request, before AuthenticateRequest is used.
        /// </summary>
        bool CanAuthenticate(HttpRequestMessage request);

        void AuthenticateRequest(HttpRequestMessage request);

        /// <summary>
        /// Renew the access token if there is a new one existing on the server, and then
        /// authenticate the request.
        /// If the server refuse the token (typically as the token expires) the threshold for renew will
        /// be target_lifetime/4 + 16. The next time the access_token is on the server TokenExpiredException will
        /// be thrown.
        /// If for some other reason the new request token is rejected, AccessForbiddenException will be thrown
        /// </summary>
        Task<HttpResponseMessage> AuthenticateAndRetryAsync(HttpRequestMessage request, AuthenticationHeaderValue challenge, Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> sendAsync, CancellationToken cancellationToken);
    }
}
