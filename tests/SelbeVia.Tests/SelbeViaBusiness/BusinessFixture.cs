using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using SelbeVia.App.Services;
using SelbeVia.Business;
using SelbeVia.Business.Models;
using SelbeVia.Business.Services;
using SelbeVia.Business.Update;
using SelbeVia.Communication;
using SelbeVia.Communication.Services;
using SelbeVia.Core.Business;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using SelbeVia.Tests.Communication;
using SelbeVia.Tests.Core;
using SigningServer;
using Unity;
using Xunit;
using ZenvoTro.Business;
using ZenvoTro.Business.Jwt;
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
using ZenvoTro.Core.Update;
using ZenvoTro.FileSystem;
using ZenvoTro.Util.Threading;
using ITimer = ZenvoTro.Core.ITimer;
using Timer = ZenvoTro.Business.Timer;

namespace SelbeVia.Tests.SelbeViaBusiness
{
    /// <summary>
    /// The signing server stand-in on 127.0.0.1 (free port) over a copy of its sample data, writing its code key into the
    /// <c>keys</c> folder of the test's application data; containers built with the application's registrations.
    /// </summary>
    public sealed class BusinessFixture : IAsyncLifetime
    {
        public const string AppCode = "DEMO-APP";

        private WebApplication _server;

        public TestAppInfoProvider AppInfo { get; } = new TestAppInfoProvider();

        public string DataPath => Path.Combine(AppInfo.Root, "data");

        public SignatureCodeIssuer Issuer { get; private set; }

        /// <summary>
        /// The method and path of each request the server received.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public async Task InitializeAsync()
        {
            var samplePath = Path.Combine(AppContext.BaseDirectory, "sample-data");
            foreach (var file in Directory.GetFiles(samplePath, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(DataPath, Path.GetRelativePath(samplePath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            _server = SigningServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", DataPath, "--keys", Path.Combine(AppInfo.GetUserAppDataPath(), JwtSigningKeyProvider.KeysFolderName) });
            _server.Use(async (context, next) =>
            {
                Requests.Enqueue(context.Request.Method + " " + context.Request.Path);
                await next(context);
            });
            await _server.StartAsync();
            Issuer = _server.Services.GetRequiredService<SignatureCodeIssuer>();
        }

        /// <summary>
        /// Registers the services as CompositionRoot does, with stand-ins for the Windows services, loads the settings
        /// (server, application code, temporary folder) and the signature code keys as the application's start does.
        /// </summary>
        public async Task<IUnityContainer> CreateContainerAsync()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IAppInfoProvider>(AppInfo);
            container.RegisterInstance<IDeviceInfoProvider>(new TestDeviceInfoProvider());
            container.RegisterInstance<IDataProtectionService>(new TestDataProtectionService());
            container.RegisterFactory<ISignatureService>(_ => null);
            container.RegisterFactory<ILauncher>(_ => null);
            container.RegisterFactory<IInterop>(_ => null);

            container.RegisterSingleton<ITimeService, SystemTimeService>();
            container.RegisterSingleton<ISettingsProvider, SettingsProvider>();
            container.RegisterSingleton<ILoggerFactory, Log4NetLoggerFactory>();
            container.RegisterSingleton<IFileSystemProvider, FileSystemProvider>();
            container.RegisterSingleton<IReadOnlyServerSettingsProvider, ReadOnlyServerSettingsProvider>();
            container.RegisterSingleton<IHttpHandlerFactory, HttpHandlerFactory>();
            container.RegisterSingleton<IApiContextResolver, ApiContextResolver>();
            container.RegisterSingleton<ISleeper, Sleeper>();
            container.RegisterSingleton<ITimer, Timer>();
            container.RegisterSingleton<IAutoConfigProxyProvider, AutoConfigProxyProvider>();
            container.RegisterSingleton<ITimeoutFactory, TimeoutFactory>();
            container.RegisterSingleton<IConnectionAwaiterFactory, ConnectionAwaiterFactory>();
            container.RegisterSingleton<INetworkStatusMonitor, NetworkStatusMonitor>();
            container.RegisterSingleton<ILanguageService, LanguageService>();
            container.RegisterSingleton<CoreProxyAuthenticator>();
            container.RegisterSingleton<ICoreProxyAuthenticator, CoreProxyAuthenticator>();
            container.RegisterSingleton<IRequestHelper, RequestHelper>();
            container.RegisterSingleton<IProxyInitializationService, ProxyInitializationService>();
            container.RegisterSingleton<INetworkAppSettingsChangeNotifier, NetworkAppSettingsChangeNotifier>();
            container.RegisterSingleton<IJwtValidator, JwtValidator>();
            container.RegisterSingleton<IJwtSigningKeyProvider, JwtSigningKeyProvider>();
            container.RegisterSingleton<IUpdater, CommandLineUpdater>();
            container.RegisterSingleton<IUpdateManager, SignUpdateManager>();
            container.RegisterSingleton<IRegistrationService, RegistrationService>();
            container.RegisterSingleton<IDocumentsSigningProvider, DocumentsSigningProvider>();
            container.RegisterSingleton<SignatureCodeDecoder, SignatureCodeDecoder>();
            container.RegisterSingleton<SigningProcess>();
            container.RegisterSingleton<ProgressEventManager>();
            container.RegisterSingleton<ISignatureProgressHelper, ProgressEventManager>();
            container.RegisterSingleton<ISignatureProgressProvider, ProgressEventManager>();
            container.RegisterSingleton<ISigningCommunicationService, SigningCommunicationService>();
            container.RegisterSingleton<IPinnedPublicKeyProvider, PinnedPublicKeyProvider>();
            container.RegisterSingleton<ICertificatesService, CertificatesService>();
            container.RegisterSingleton<ICertificatesStore, CertificatesStore>();

            var settings = container.Resolve<ISettingsProvider>();
            await settings.LoadAsync();
            container.Resolve<IJwtSigningKeyProvider>().Initialize();
            settings.GetSettings<ServerSettings>().ServerUrl = _server.Urls.Single();
            settings.GetSettings<SignSettings>().ApplicationCode = AppCode;
            settings.GetSettings<SignSettings>().TemporaryFolderPath = AppInfo.GetUserAppDataPath();
            return container;
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            Directory.Delete(AppInfo.Root, true);
        }

        /// <summary>
        /// Stands in for the operating system's data protection: a reversible scrambling.
        /// </summary>
        private class TestDataProtectionService : IDataProtectionService
        {
            public byte[] Protect(byte[] clearBytes) => clearBytes.Select(b => (byte)(b ^ 0x5A)).ToArray();

            public byte[] Unprotect(byte[] protectedBytes) => Protect(protectedBytes);

            public string Protect(string clearText) => Convert.ToBase64String(Protect(Encoding.UTF8.GetBytes(clearText)));

            public string Unprotect(string protectedText) => Encoding.UTF8.GetString(Unprotect(Convert.FromBase64String(protectedText)));
        }
    }
}
