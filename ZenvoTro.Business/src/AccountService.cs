/*
 * Keeps the signed-in session for the app and tells listeners when it changes. LoginAsync and
 * LogoutAsync share one async lock. Login clears the old user, signs in through the communication
 * service, runs account migration (reloading settings if it succeeds), fills in the user fields,
 * saves or clears the stored credentials, and raises LoggedIn. Logout raises LoggingOut, logs out
 * from the server and starts token revocation. In a finally block it clears the user fields and
 * stored credentials and raises LoggedOut. Each event waits for the deferrals its handlers take,
 * and an unexpected 401 starts a logout.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Util;
using Nito.AsyncEx;
using Unity;
using DependencyAttribute = Unity.DependencyAttribute;

namespace ZenvoTro.Business
{
    public class AccountService : IAccountService, ITelemetryUserInfoProvider
    {
        private ILogger _logger;
        /// <summary>
        /// Held by LoginAsync and LogoutAsync so the user fields are never rewritten by both at
        /// once. AsyncLock is not reentrant, so code already under the lock must use the Core
        /// methods.
        /// </summary>
        private readonly AsyncLock _loginLock = new AsyncLock();

        [Dependency]
        public ICommunicationService CommunicationService { get; set; }
        [Dependency]
        public IConnectionInfo ConnectionInfo { get; set; }
        [Dependency]
        public IOAuthCredentialsStore CredentialStore { get; set; }
        [Dependency]
        public IOAuthTokenProvider OAuthTokenProvider { get; set; }
        [Dependency]
        public IUnexpected401EventProvider LogoutEventProvider { get; set; }
        [Dependency]
        public IAccountMigration AccountMigration { get; set; }
        [Dependency]
        public ISettingsProvider SettingsProvider { get; set; }
        

        public bool IsLoggedIn => GetIsLoggedIn();

        public DetailedUser AsgardUserInfo { get; private set; }

        public string UserId => AsgardUserInfo?.Id;

        public string UserName => QualifiedUserName?.Name;

        public string DisplayName { get; private set; }

        public QualifiedUserName QualifiedUserName { get; private set; }

        public TelemetryUserInfo TelemetryUserInfo { get; private set; }


        /// <summary>
        /// Unity calls this after property injection, so LogoutEventProvider is already set when
        /// the 401 handler is subscribed.
        /// </summary>
        [InjectionMethod]
        public void OnAfterInjection(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<AccountService>();
            LogoutEventProvider.Unexpected401 += OnUnexpectedlyLoggedOut;
        }

        /// <summary>
        /// Must be async void to match the event signature. Exceptions are caught and logged here
        /// because nothing awaits this method.
        /// </summary>
        private async void OnUnexpectedlyLoggedOut(object sender, EventArgs e)
        {
            try
            {
                await LogoutAsync();
            }
            catch (Exception ex)
            {
                _logger.Error()
                    .WithException(ex)
                    .WithMessage("Logout failed")
                    .Log();
            }
        }

        public async Task LoginAsync(string workspace, OAuthCredentials credentials, bool persistCredentials, CancellationToken cancellationToken)
        {
            using (await _loginLock.LockAsync(cancellationToken))
            {
                await LoginCoreAsync(workspace, credentials, persistCredentials, cancellationToken);
            }
        }

        private async Task LoginCoreAsync(string workspace, OAuthCredentials credentials, bool persistCredentials, CancellationToken cancellationToken)
        {
            _logger.Debug()
                .WithMessage($"Logging in with {credentials}")
                .Log();
            
            // Clears the previous user before signing in, so IsLoggedIn is false during the
            // attempt and stays false if the login fails or returns no user.
            QualifiedUserName = null;
            TelemetryUserInfo = null;
            DisplayName = null;
            AsgardUserInfo = null;
            ClearCustomAccountInfo();
            
            var credentialsContainer = credentials.CreateContainer();

            var existingUser = await CommunicationService.LoginAsync(credentialsContainer, cancellationToken);
            var baseUri = ConnectionInfo.BaseUri;

            // A null user means the login was not accepted. The method returns without raising any
            // event and leaves the state cleared.
            if (existingUser == null)
            {
                return;
            }

            var success = await AccountMigration.ExecuteAsync(existingUser.Id, cancellationToken);
            if (success)
            {
                await SettingsProvider.LoadAsync();
            }
            
            // Reads the credentials back from the container after the server login, so the value
            // saved below is what the container now holds, not the argument.
            credentials = credentialsContainer.Credentials;
            if (!persistCredentials)
            {
                await CredentialStore.ClearCredentialsAsync();
            }

            QualifiedUserName = new QualifiedUserName(existingUser.Login, workspace, baseUri.Host);
            TelemetryUserInfo = new TelemetryUserInfo(existingUser.Id, existingUser.UserType, workspace, baseUri.Host);
            AsgardUserInfo = existingUser;
            // Missing names become empty strings. FirstName "Ana" with a null LastName gives "Ana
            // " with a trailing space, and both null give a single space.
            DisplayName = string.Join(" ", existingUser.FirstName ?? "", existingUser.LastName ?? "");

            await LoadCustomAccountInfoAsync(cancellationToken);
            
            _logger.Info()
                .WithMessage($"Login successful for {QualifiedUserName.ServerQualifiedName} - UserType:{existingUser.UserType}, UserId:{UserId}")
                .Log();
            
            if (persistCredentials)
            {
                // Runs after DisplayName is computed so the saved credentials carry it.
                await CredentialStore.SaveCredentialsAsync(credentials.WithDisplayName(DisplayName));
            }

            // NotifyEventAsync requires IsLoggedIn to be true here. With the base GetIsLoggedIn
            // this holds because AsgardUserInfo was set above.
            await NotifyLoggedInAsync();
        }

        protected virtual void ClearCustomAccountInfo()
        {
        }

        protected virtual Task LoadCustomAccountInfoAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The NotifyEventAsync checks rely on this answer, so an override must turn true once
        /// AsgardUserInfo is set and false once it is cleared.
        /// </summary>
        protected virtual bool GetIsLoggedIn()
        {
            return AsgardUserInfo != null;
        }

        public async Task LogoutAsync()
        {
            using (await _loginLock.LockAsync())
            {
                await LogoutCoreAsync();
            }
        }

        /// <summary>
        /// Does not take the lock itself. Outside callers should go through LogoutAsync.
        /// </summary>
        public async Task LogoutCoreAsync()
        {
            // Repeated logouts, such as several 401 events, do nothing once the user is signed out
            // and raise no events.
            if (!IsLoggedIn)
            {
                return;
            }

            await NotifyLoggingOutAsync();

            try
            {
                try
                {
                    await CommunicationService.LogoutAsync();
                    // The token is read here, before the finally block clears the credential
                    // store.
                    var token = CredentialStore.GetCredentials();
                    if (token != null)
                    {
                        // Revocation is started but not awaited, so logout does not wait for it.
                        OAuthTokenProvider.RevokeTokenAsync(token, CancellationToken.None).Ignore();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error()
                        .WithException(ex)
                        .WithMessage("Error while logging out")
                        .Log();
                    // Rethrows after logging. The finally block still clears the state and raises
                    // LoggedOut.
                    throw;
                }
            }
            finally
            {
                QualifiedUserName = null;
                TelemetryUserInfo = null;
                DisplayName = null;
                AsgardUserInfo = null;
                ClearCustomAccountInfo();

                await CredentialStore.ClearCredentialsAsync();
                await NotifyLoggedOutAsync();
            }
        }

        private async Task NotifyLoggedInAsync()
        {
            await NotifyEventAsync(LoggedIn, true);
        }

        private async Task NotifyLoggedOutAsync()
        {
            await NotifyEventAsync(LoggedOut, false);
        }

        private async Task NotifyLoggingOutAsync()
        {
            await NotifyEventAsync(LoggingOut, true);
        }

        /// <summary>
        /// Throws when the login state does not match what the event expects. callerName names the
        /// notifying method, for example NotifyLoggedOutAsync. Handlers run synchronously, and the
        /// returned task completes only after every deferral they took from args is done.
        /// </summary>
        private async Task NotifyEventAsync(EventHandler<AsyncEventArgs> handler, bool isExpectedToBeLogged, [CallerMemberName] string callerName = null)
        {
            if (IsLoggedIn != isExpectedToBeLogged)
            {
                throw new InvalidOperationException(
                    $"The state of account service is corrupted. It was expected to be {(isExpectedToBeLogged ? "connected" : "disconnected")} when calling " +
                    $"{callerName ?? "'unidentified'"}");
            }

            var deferralManager = new DeferralManager();
            var args = new AsyncEventArgs(deferralManager.DeferralSource);
            OnEvent(handler, args);

            await deferralManager.WaitForDeferralsAsync();
        }

        private void OnEvent(EventHandler<AsyncEventArgs> handler, AsyncEventArgs args)
        {
            // Invokes a local copy of the delegate so it cannot become null between the check and
            // the call.
            var localHandler = handler;
            localHandler?.Invoke(this, args);
        }


        public event EventHandler<AsyncEventArgs> LoggedIn;
        public event EventHandler<AsyncEventArgs> LoggingOut;
        public event EventHandler<AsyncEventArgs> LoggedOut;

        public Task WaitForEndOfLoginAsync()
        {
            return WaitForEndOfLoginAsync(this);
        }

        /// <summary>
        /// Subscribes before checking IsLoggedIn, so a login that finishes in between is not
        /// missed. If both paths call Complete, TrySetResult ignores the second call. The task
        /// stays pending until a LoggedIn event arrives.
        /// </summary>
        internal static Task WaitForEndOfLoginAsync(IAccountService accountService)
        {
            var tcs = new TaskCompletionSource<bool>();
            accountService.LoggedIn += OnLoggedIn;
            if (accountService.IsLoggedIn)
            {
                Complete();
            }

            return tcs.Task;

            void OnLoggedIn(object sender, AsyncEventArgs e)
            {
                Complete();
            }

            void Complete()
            {
                accountService.LoggedIn -= OnLoggedIn;
                tcs.TrySetResult(true);
            }
        }
    }
}
