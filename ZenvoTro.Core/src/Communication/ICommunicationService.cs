/*
 * Session contract over the base communication service: initialize the default context, check
 * server URL, workspace and proxy settings, log in with OAuth credentials to get the detailed
 * user, and log out.
 */
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Asgard;

namespace ZenvoTro.Core.Communication
{
    public interface ICommunicationService : ICommunicationServiceBase
    {
        void InitializeDefaultContext();

        Task CheckConnectionSettingsAsync(string serverUrl, string workspace, ProxyProfile proxyProfile, CancellationToken cancellationToken);

        Task<DetailedUser> LoginAsync(OAuthCredentialsContainer credentialsContainer, CancellationToken cancellationToken);

        Task LogoutAsync();
    }
}
