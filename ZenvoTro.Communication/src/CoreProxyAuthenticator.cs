/*
 * Handles a proxy's demand for authentication by raising NewProxyCredentialsNeeded so a handler
 * can supply credentials. The new credentials go to ProxyCredentialsUpdated subscribers and are
 * returned as a ProxyInfo. PersistProxyCredentialsAsync then saves such a ProxyInfo into the
 * server settings, either on a proxy profile or per proxy URI. One async lock serializes prompts,
 * so a caller queued behind a prompt reuses the credentials it produced instead of prompting
 * again. A second lock serializes saves.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;
using Nito.AsyncEx;

namespace ZenvoTro.Communication
{
    public class CoreProxyAuthenticator : ICoreProxyAuthenticator, IProxyAuthenticator
    {
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Backing store for ProxyCredentialsUpdated. Its add and remove accessors lock on this
        /// object.
        /// </summary>
        private readonly WeakEvent<EventHandler<ProxyCredentialsUpdatedEventArgs>> _proxyCredentialsUpdatedEventSource = new WeakEvent<EventHandler<ProxyCredentialsUpdatedEventArgs>>();
        /// <summary>
        /// Allows only one prompt at a time, so several requests failing on the same proxy together
        /// do not each open one.
        /// </summary>
        private readonly AsyncLock _credentialsPromptLock = new AsyncLock();
        /// <summary>
        /// Serializes the read, modify and save cycle on the settings in
        /// PersistProxyCredentialsAsync.
        /// </summary>
        private readonly AsyncLock _credentialsUpdateLock = new AsyncLock();

        public CoreProxyAuthenticator(ISettingsProvider settingsProvider, ILoggerFactory loggerFactory)
        {
            _settingsProvider = settingsProvider;
            _logger = loggerFactory.CreateLogger<CoreProxyAuthenticator>();
        }

        public event EventHandler<NewProxyCredentialsNeededEventArgs> NewProxyCredentialsNeeded;

        public event EventHandler<ProxyCredentialsUpdatedEventArgs> ProxyCredentialsUpdated
        {
            add
            {
                lock (_proxyCredentialsUpdatedEventSource)
                {
                    _proxyCredentialsUpdatedEventSource.Add(value);
                }
            }
            remove
            {
                lock (_proxyCredentialsUpdatedEventSource)
                {
                    _proxyCredentialsUpdatedEventSource.Remove(value);
                }
            }
        }

        #region Test Handles
        /// <summary>
        /// Test hooks that run just before the prompt lock is taken and just before the prompt.
        /// They let tests interleave concurrent callers.
        /// </summary>
        internal Action TestHandleProxyAuthBeforeLock { get; set; }
        internal Action TestHandleProxyAuthBeforePrompt { get; set; }
        #endregion

        public async Task<ProxyInfo> HandleProxyAuthenticationRequiredAsync(Uri requestUri, IWebProxy proxy)
        {
            _logger.Debug().WithMessage("Handling proxy authentication required...").Log();

            var proxyUri = proxy.GetProxy(requestUri);
            // Captured before waiting for the lock. It is compared by reference afterwards to
            // detect credentials replaced while this caller waited.
            var cred = proxy.Credentials as NetworkCredential;
            bool update;

            TestHandleProxyAuthBeforeLock?.Invoke();
            using (await _credentialsPromptLock.LockAsync())
            {
                // Grab the current credentials from the proxy in case they were changed elsewhere already
                var newCred = proxy.Credentials as NetworkCredential;
                // If another caller replaced the proxy's credentials object while this one waited,
                // that object is reused without prompting, and Update is false.
                if (!ReferenceEquals(newCred, cred) && newCred != null)
                {
                    _logger.Debug().WithMessage("Proxy credentials were changed from elsewhere. The user will not be prompted again.").Log();
                    cred = newCred;
                    update = false;
                }
                else
                {
                    // The event args are pre-filled with the current credentials, if any, so the
                    // handler can start from them. The prompt counts as answered only if a handler
                    // sets Handled.
                    var args = new NewProxyCredentialsNeededEventArgs(proxyUri)
                    {
                        UserName = cred?.UserName,
                        Password = cred?.Password,
                        Domain = cred?.Domain,
                        Handled = false
                    };

                    TestHandleProxyAuthBeforePrompt?.Invoke();

                    _logger.Debug().WithMessage("Prompting user for new proxy credentials...").Log();
                    // Handlers run synchronously while the prompt lock is held. With no
                    // subscriber, Handled stays false and null is returned.
                    NewProxyCredentialsNeeded?.Invoke(this, args);

                    // If the user hasn't entered credentials, return null
                    if (!args.Handled)
                        return null;

                    cred = new NetworkCredential(args.UserName, args.Password, args.Domain);
                    update = true;
                    _logger.Debug().WithMessage("Setting new proxy credentials on all ProxyAuthenticationHandler instances...").Log();
                    _proxyCredentialsUpdatedEventSource.Raise(this, new ProxyCredentialsUpdatedEventArgs(cred));
                }
            }

            // cred is non-null on both paths that reach here: the first branch requires newCred to
            // be non-null, and the second creates a new instance.
            return new ProxyInfo
            {
                ProfileGuid = proxy.GetProfileGuid(),
                ProxyUri = proxyUri,
                UserName = cred.UserName,
                Password = cred.Password,
                Domain = cred.Domain,
                Update = update
            };
        }

        public async Task PersistProxyCredentialsAsync(ProxyInfo info)
        {
            _logger.Debug().WithMessage("Persisting new proxy credentials...").Log();

            using (await _credentialsUpdateLock.LockAsync())
            {
                try
                {
                    var settings = _settingsProvider.GetSettings<ServerSettings>();
                    // A ProfileGuid selects a configured proxy profile. Without one, credentials
                    // are stored per proxy URI in SystemProxyCredentials.
                    if (info.ProfileGuid != null)
                    {
                        var profile = settings.Profiles.FirstOrDefault(p => p.Guid == info.ProfileGuid);
                        // If no profile has that Guid, nothing is changed or saved.
                        if (profile != null)
                        {
                            // An empty or null domain selects Basic and any other domain selects
                            // Ntlm, e.g. Domain "CORP" gives Ntlm.
                            profile.AuthenticationType = string.IsNullOrEmpty(info.Domain) ? Core.Business.AuthenticationType.Basic : Core.Business.AuthenticationType.Ntlm;
                            profile.UserName = info.UserName;
                            profile.Password = info.Password;
                            profile.Domain = info.Domain;

                            await _settingsProvider.SaveAsync();
                        }
                    }
                    else
                    {
                        // Matches an existing entry by Uri equality. A null list yields no match
                        // and is replaced by a new list below.
                        var systemCredentials = settings.SystemProxyCredentials?.FirstOrDefault(spc => Equals(spc.Uri, info.ProxyUri));
                        if (systemCredentials == null)
                        {
                            systemCredentials = new SystemProxyCredentials
                            {
                                Uri = info.ProxyUri
                            };
                            settings.SystemProxyCredentials = settings.SystemProxyCredentials ?? new System.Collections.Generic.List<SystemProxyCredentials>();
                            settings.SystemProxyCredentials.Add(systemCredentials);
                        }

                        systemCredentials.UserName = info.UserName;
                        systemCredentials.Password = info.Password;
                        systemCredentials.Domain = info.Domain;

                        await _settingsProvider.SaveAsync();
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so a failed save does not fail the
                    // caller.
                    _logger.Error().WithException(ex).WithMessage("Failed to persist updated proxy credentials").Log();
                }
            }
        }

        /// <summary>
        /// Result of one authentication round: the proxy profile or URI, the credentials to use,
        /// and in Update whether they came from a new prompt (true) or were reused from another
        /// caller (false).
        /// </summary>
        public class ProxyInfo
        {
            public Guid? ProfileGuid { get; set; }

            public Uri ProxyUri { get; set; }

            public string UserName { get; set; }

            public string Password { get; set; }

            public string Domain { get; set; }

            public bool Update { get; set; }
        }
    }
}
