/*
 * Contract for the signed-in account: login state, the current user's id, names and detailed
 * profile, login to a workspace with OAuth credentials that may be persisted, and logout. Events
 * mark the moments after login, before logout and after logout, and callers can await the end of a
 * login.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Business
{
    public interface IAccountService
    {
        bool IsLoggedIn { get; }
        DetailedUser AsgardUserInfo { get; }
        string UserId { get; }
        string UserName { get; }
        string DisplayName { get; }
        QualifiedUserName QualifiedUserName { get; }
        Task LoginAsync(string workspace, OAuthCredentials credentials, bool persistCredentials, CancellationToken cancellationToken);
        Task LogoutAsync();
        event EventHandler<AsyncEventArgs> LoggedIn;
        event EventHandler<AsyncEventArgs> LoggingOut;
        event EventHandler<AsyncEventArgs> LoggedOut;
        Task WaitForEndOfLoginAsync();
    }
}
