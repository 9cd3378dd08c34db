using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.UI
{
    /// <summary>
    /// Shows the OAuth authorization page to the user.
    /// </summary>
    public interface IOAuthUIHandler
    {
        /// <summary>
        /// Opens <paramref name="authorizationUri"/> and waits until the server redirects to <paramref name="redirectUri"/>.
        /// </summary>
        /// <returns>The URI the server redirected to, or <c>null</c> if the user gave up.</returns>
        Task<Uri> WaitForRedirectAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken);
    }
}
