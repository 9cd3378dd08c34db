/*
 * Checks the proxy and request helpers on their own. ProxyInitializationService picks a proxy from
 * an auto-config script and builds credentials from a profile.
 * SearchPropertiesStringTemplateConverter names combined flags, and ConnectionAwaiterFactory
 * leaves the monitor it was given running.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenvoTro.Communication;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;

namespace SelbeVia.Tests.Communication
{
    public class ProxyAndRequestRulesTests
    {
        private static readonly Uri Server = new Uri("http://signing.test/");

        [Fact]
        public async Task AutoConfigProxyThatPassesItsCheckIsUsed()
        {
            var service = new ProxyInitializationService(new TestAutoConfigProxyProvider("http://proxy-down:8080", "http://proxy-up:3128"));
            var profile = new ProxyProfile { Guid = Guid.NewGuid(), Script = "http://wpad.test/proxy.pac" };

            // The script offers proxy-down first. The check callback throws for it and succeeds
            // for proxy-up, so the service must move past a failing proxy and keep the one that
            // passes.
            IWebProxy proxy = await service.GetProxyFromProfileAsync(profile, Server,
                (p, ct) => p.GetProxy(Server).Host == "proxy-up" ? Task.CompletedTask : throw new HttpRequestException("unreachable"));

            Assert.Equal(new Uri("http://proxy-up:3128"), proxy.GetProxy(Server));
        }

        [Fact]
        public async Task NtlmProxyKeepsItsDomain()
        {
            var service = new ProxyInitializationService(null);
            var profile = new ProxyProfile { IsServerProxy = true, HostName = "proxy", Port = 3128, AuthenticationType = AuthenticationType.Ntlm, UserName = "ada", Password = "pw", Domain = "CORP" };

            // The check always succeeds here, so the result rests only on the profile's NTLM
            // credentials.
            IWebProxy proxy = await service.GetProxyFromProfileAsync(profile, Server, (p, ct) => Task.CompletedTask);

            Assert.Equal("CORP", ((NetworkCredential)proxy.Credentials).Domain);
        }

        [Fact]
        public void CombinedFlagsGiveAllTheirNames()
        {
            // All is expected to give the names of its flags joined by a comma, "name,content".
            Assert.Equal("name,content", new SearchPropertiesStringTemplateConverter().Convert(SearchProperties.All));
        }

        [Fact]
        public void DisposingAnAwaiterLeavesTheSharedNetworkMonitorRunning()
        {
            var monitor = new TestNetworkStatusMonitor();

            // Disposing an awaiter made by the factory must not dispose the monitor the factory
            // shares, which Disposed would record.
            new ConnectionAwaiterFactory(monitor).GetConnectionAwaiter(null).Dispose();

            Assert.False(monitor.Disposed);
        }

        private class TestAutoConfigProxyProvider : IAutoConfigProxyProvider
        {
            private readonly string[] _proxies;

            public TestAutoConfigProxyProvider(params string[] proxies)
            {
                _proxies = proxies;
            }

            public IList<string> GetProxyForUrlFromAutoConfigScript(string destinationUrl, string scriptUri)
            {
                // Returns the same proxy list for any destination and script.
                return _proxies;
            }
        }

        private class TestNetworkStatusMonitor : INetworkStatusMonitor
        {
            public event EventHandler NetworkStatusChanged;

            public bool Disposed { get; private set; }

            public void Dispose() => Disposed = true;
        }
    }
}
