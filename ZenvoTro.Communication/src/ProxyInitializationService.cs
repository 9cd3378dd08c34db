/*
 * Turns a proxy profile from server settings into an IWebProxy. It builds either a fixed server
 * proxy from host, port and credentials, or the candidates that an auto-config script returns for
 * a destination URI. Both public resolvers go through one private routine that branches on a
 * missing, server or auto-config profile and runs caller-supplied checks. They differ in which
 * checks they pass and in the outcome when no auto-config candidate passes.
 */
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using ZenvoTro.Util;
using ZenvoTro.Util.Collections;
using NString;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Communication
{
    public class ProxyInitializationService : IProxyInitializationService
    {
        private readonly IAutoConfigProxyProvider _autoConfigProxyProvider;

        public ProxyInitializationService(IAutoConfigProxyProvider autoConfigProxyProvider)
        {
            _autoConfigProxyProvider = autoConfigProxyProvider;
        }

        /// <summary>
        /// Credentials go onto the passed proxy, or onto Proxy.SystemProxy when proxy is null, only
        /// if settings store an entry for the exact proxy URI that serves baseUri.
        /// </summary>
        public void ConfigureSystemOrAutoProxy(IReadOnlyServerSettingsProvider serverSettingsProvider, IWebProxy proxy, Uri baseUri)
        {
            if (!proxy.IsSystemOrAutoProxy())
            {
                return;
            }

            proxy = proxy ?? Proxy.SystemProxy;

            Uri proxyUri = proxy.GetProxy(baseUri);

            // GetProxy returns the destination itself when the proxy is bypassed, so equality with
            // baseUri means there is nothing to authenticate against.
            if (proxyUri != null && !proxyUri.Equals(baseUri))
            {
                // The first entry with an equal Uri wins; a null list yields null and nothing is
                // set.
                SystemProxyCredentials spc = serverSettingsProvider.GetSettings().SystemProxyCredentials?.FirstOrDefault(x => Equals(x.Uri, proxyUri));

                if (spc != null)
                {
                    var credentials = new NetworkCredential(spc.UserName, spc.Password, spc.Domain);
                    proxy.Credentials = credentials;
                }
            }
        }

        /// <summary>
        /// Returns null for a missing or auto-config profile; the false flag here contrasts with
        /// the true given to auto-config candidates.
        /// </summary>
        private IWebProxy CreateServerProxy(ProxyProfile proxyProfile)
        {
            if (proxyProfile == null)
            {
                return null;
            }

            if (!proxyProfile.IsServerProxy)
            {
                return null;
            }

            return new Proxy(CreateProxyUrl(proxyProfile), false, proxyProfile.Guid)
            {
                Credentials = GetProxyCredentials(proxyProfile)
            };
        }

        private static Uri CreateProxyUrl(ProxyProfile profile)
        {
            var uri = new UriBuilder { Scheme = "http", Host = profile.HostName };
            if (profile.Port > 0)
            {
                uri.Port = profile.Port;
            }
            return uri.Uri;
        }

        /// <summary>
        /// The sequence is lazy: candidates are built in script order as the caller enumerates, and
        /// all of them share one credentials object.
        /// </summary>
        private IEnumerable<IWebProxy> CreateAutoConfigProxies(ProxyProfile proxyProfile, Uri destinationUri)
        {
            if (proxyProfile == null)
            {
                return Enumerable.Empty<IWebProxy>();
            }

            if (proxyProfile.IsServerProxy)
            {
                return Enumerable.Empty<IWebProxy>();
            }

            IList<string> proxyList = _autoConfigProxyProvider.GetProxyForUrlFromAutoConfigScript(destinationUri.AbsoluteUri, proxyProfile.Script);

            ICredentials credentials = GetProxyCredentials(proxyProfile);

            return proxyList.Select(c => new Proxy(new Uri(c), true, proxyProfile.Guid)
            {
                Credentials = credentials
            });
        }

        /// <summary>
        /// Returns null when no profile is selected or when no stored profile has the selected
        /// Guid.
        /// </summary>
        public ProxyProfile GetProfileFromSettings(IReadOnlyServerSettingsProvider serverSettingsProvider)
        {
            IReadOnlyServerSettings serverSettings = serverSettingsProvider.GetSettings();

            if (!serverSettings.ProxyProfile.HasValue)
            {
                return null;
            }

            return serverSettings.Profiles.FirstOrDefault(x => x.Guid == serverSettings.ProxyProfile);
        }

        /// <summary>
        /// No-op checks for the branches that GetProxyFromProfileAsync accepts without testing.
        /// </summary>
        private static readonly Func<Task> NoCheck = () => Task.CompletedTask;
        private static readonly Func<IWebProxy, Task> NoCheckEither = (_) => Task.CompletedTask;

        /// <summary>
        /// An auto-config candidate is returned once its check completes. Other failures move on to
        /// the next candidate, cancellations escape, and the selector decides the result when none
        /// passes or the script returns none. Exceptions from the server check are not caught.
        /// </summary>
        private async Task<IWebProxy> ProcessProxyProfileAsync(ProxyProfile proxyProfile, Uri destinationUriForAutoConfigProxy, Func<Task> nullProxyProfileCheck,
            Func<IWebProxy, Task> serverProxyProfileCheck, Func<IWebProxy, Task> autoConfigProxyProfileCheck, Func<Task<IWebProxy>> emptyAutoConfigProxyProfileSelector)
        {
            if (proxyProfile == null)
            {
                await nullProxyProfileCheck();
                return null;
            }

            if (proxyProfile.IsServerProxy)
            {
                IWebProxy proxy = CreateServerProxy(proxyProfile);
                await serverProxyProfileCheck(proxy);
                return proxy;
            }

            foreach (IWebProxy webProxy in CreateAutoConfigProxies(proxyProfile, destinationUriForAutoConfigProxy))
            {
                try
                {
                    await autoConfigProxyProfileCheck(webProxy);
                    return webProxy;
                }
                catch (Exception ex) when (!ex.IsCancellation())
                {
                }
            }

            return await emptyAutoConfigProxyProfileSelector();
        }

        /// <summary>
        /// Only auto-config candidates are checked; when none passes, the result is null.
        /// </summary>
        public async Task<IWebProxy> GetProxyFromProfileAsync(ProxyProfile proxyProfile, Uri destinationUriForAutoConfigProxy, Func<IWebProxy, CancellationToken, Task> checkAutoConfigProxy,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await ProcessProxyProfileAsync(proxyProfile, destinationUriForAutoConfigProxy, NoCheck, NoCheckEither, x => checkAutoConfigProxy(x, cancellationToken),
                () => Task.FromResult((IWebProxy)null));
        }

        /// <summary>
        /// checkProxy runs on every branch, with null for a missing profile; when no auto-config
        /// candidate passes, it throws NetworkException.
        /// </summary>
        public async Task<IWebProxy> CheckProxyProfileAsync(ProxyProfile proxyProfile, Uri destinationUriForAutoConfigProxy, Func<IWebProxy, CancellationToken, Task> checkProxy,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return await ProcessProxyProfileAsync(proxyProfile, destinationUriForAutoConfigProxy, () => checkProxy(null, cancellationToken), x => checkProxy(x, cancellationToken),
                x => checkProxy(x, cancellationToken), () => throw new NetworkException("The profile indicate an auto-config proxy, but no auto-config proxy is accessible or correctly configured.", null));
        }

        /// <summary>
        /// Ntlm adds the domain to Basic's user name and password; any other type gives null
        /// credentials.
        /// </summary>
        private static ICredentials GetProxyCredentials(ProxyProfile profile)
        {
            ICredentials credentials = null;

            switch (profile.AuthenticationType)
            {
                case AuthenticationType.Basic:
                    credentials = new NetworkCredential(profile.UserName, profile.Password);
                    break;

                case AuthenticationType.Ntlm:
                    credentials = new NetworkCredential(profile.UserName, profile.Password, profile.Domain);
                    break;
            }

            return credentials;
        }
    }
}
