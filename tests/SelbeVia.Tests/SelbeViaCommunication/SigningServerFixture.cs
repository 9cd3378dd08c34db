using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using SelbeVia.Communication;
using SelbeVia.Communication.Services;
using SelbeVia.Core.Settings;
using SelbeVia.Tests.Communication;
using SelbeVia.Tests.Core;
using SigningServer;
using Unity;
using Xunit;
using ZenvoTro.Business;
using ZenvoTro.Communication;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Configuration;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Logging.Log4Net;
using ZenvoTro.Core.Security;
using ZenvoTro.FileSystem;
using ZenvoTro.Util.Threading;

namespace SelbeVia.Tests.SelbeViaCommunication
{
    /// <summary>
    /// The signing server stand-in on 127.0.0.1 (free port) with its sample data, the service built as the
    /// application's container builds it, and a self-signed RSA signer certificate.
    /// </summary>
    public sealed class SigningServerFixture : IAsyncLifetime
    {
        private WebApplication _server;

        public SigningServerFixture()
        {
            using (RSA key = RSA.Create(2048))
            {
                Certificate = new CertificateRequest("CN=Test Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            }
            PublicKey = Convert.ToBase64String(Certificate.Export(X509ContentType.Cert));
        }

        public string DataPath { get; } = Path.Combine(AppContext.BaseDirectory, "sample-data");

        public TestAppInfoProvider AppInfo { get; } = new TestAppInfoProvider();

        public X509Certificate2 Certificate { get; }

        /// <summary>
        /// What the application passes as the signer's public key: the base64 DER of the certificate.
        /// </summary>
        public string PublicKey { get; }

        public ISigningCommunicationService Service { get; private set; }

        public async Task InitializeAsync()
        {
            _server = SigningServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", DataPath, "--keys", Path.Combine(AppInfo.Root, "keys") });
            await _server.StartAsync();
            Service = await CreateServiceAsync(_server.Urls.Single());
        }

        /// <summary>
        /// Builds the service from a container with the application's registrations; Windows services are left out.
        /// </summary>
        public async Task<ISigningCommunicationService> CreateServiceAsync(string serverUrl)
        {
            var container = new UnityContainer();
            container.RegisterInstance<IAppInfoProvider>(AppInfo);
            container.RegisterInstance<IDeviceInfoProvider>(new TestDeviceInfoProvider());
            container.RegisterFactory<IDataProtectionService>(_ => null);
            container.RegisterFactory<IInterop>(_ => null);
            container.RegisterSingleton<ITimeService, SystemTimeService>();
            container.RegisterSingleton<ISettingsProvider, SettingsProvider>();
            container.RegisterSingleton<ILoggerFactory, Log4NetLoggerFactory>();
            container.RegisterSingleton<IFileSystemProvider, FileSystemProvider>();
            container.RegisterSingleton<IReadOnlyServerSettingsProvider, ReadOnlyServerSettingsProvider>();
            container.RegisterSingleton<IHttpHandlerFactory, HttpHandlerFactory>();
            container.RegisterSingleton<IApiContextResolver, ApiContextResolver>();
            container.RegisterSingleton<ISleeper, Sleeper>();
            container.RegisterSingleton<IAutoConfigProxyProvider, AutoConfigProxyProvider>();
            container.RegisterSingleton<ITimeoutFactory, TimeoutFactory>();
            container.RegisterSingleton<IConnectionAwaiterFactory, ConnectionAwaiterFactory>();
            container.RegisterSingleton<INetworkStatusMonitor, NetworkStatusMonitor>();
            container.RegisterSingleton<ILanguageService, LanguageService>();
            container.RegisterSingleton<ICoreProxyAuthenticator, CoreProxyAuthenticator>();
            container.RegisterSingleton<IRequestHelper, RequestHelper>();
            container.RegisterSingleton<IProxyInitializationService, ProxyInitializationService>();
            container.RegisterSingleton<INetworkAppSettingsChangeNotifier, NetworkAppSettingsChangeNotifier>();
            container.RegisterSingleton<ISigningCommunicationService, SigningCommunicationService>();

            var settings = container.Resolve<ISettingsProvider>();
            await settings.LoadAsync();
            settings.GetSettings<ServerSettings>().ServerUrl = serverUrl;
            settings.GetSettings<SignSettings>().TemporaryFolderPath = Path.Combine(AppInfo.Root, "temp");
            return container.Resolve<ISigningCommunicationService>();
        }

        /// <summary>
        /// Signs the bytes of a digest to sign as the application's certificates service does.
        /// </summary>
        public string Sign(string digestToSign)
        {
            using (RSA key = Certificate.GetRSAPrivateKey())
            {
                return Convert.ToBase64String(key.SignData(Convert.FromBase64String(digestToSign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            Directory.Delete(AppInfo.Root, true);
        }
    }
}
