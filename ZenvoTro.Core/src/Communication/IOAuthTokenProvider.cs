/*
 * OAuth token lifecycle: authorize through a UI handler for a server and workspace, renew from
 * current credentials, and revoke them.
 */
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.UI;

namespace ZenvoTro.Core.Communication
{
    public interface IOAuthTokenProvider
    {
        Task<OAuthCredentials> AuthorizeAsync(IOAuthUIHandler uIHandler, string serverUrl, string workspace, CancellationToken cancellationToken);

        Task<OAuthCredentials> RenewTokenAsync(OAuthCredentials currentCredentials, CancellationToken cancellationToken);

        Task RevokeTokenAsync(OAuthCredentials currentCredentials, CancellationToken cancellationToken);
    }
}
