using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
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
using SelbeVia.Tests.Communication;
using SelbeVia.Tests.Core;
using SelbeVia.ViewModels;
using SelbeVia.ViewModels.Services;
using SigningServer;
using Unity;
using Unity.Lifetime;
using Xunit;
using ZenvoTro.Business;
using ZenvoTro.Business.Jwt;
using ZenvoTro.Communication;
using ZenvoTro.Communication.CommunicationServices;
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
using ZenvoTro.Mvvm;
using ZenvoTro.Util;
using ZenvoTro.Util.Threading;
using ITimer = ZenvoTro.Core.ITimer;
using Timer = ZenvoTro.Business.Timer;

namespace SelbeVia.Tests.ViewModels
{
    [CollectionDefinition(Name)]
    public class ViewModelsCollection : ICollectionFixture<ViewModelsFixture>
    {
        public const string Name = "ViewModels";
    }

    /// <summary>
    /// The signing server stand-in on 127.0.0.1 (free port) over a copy of its sample data, a test signer certificate in
    /// CurrentUser\My, and containers registered as CompositionRoot registers them, each with its own settings folder.
    /// </summary>
    public sealed class ViewModelsFixture : IAsyncLifetime
    {
        public const string AppCode = "DEMO-APP";

        private readonly string _root = Directory.CreateTempSubdirectory().FullName;
        private readonly List<TestAppInfoProvider> _appInfos = new List<TestAppInfoProvider>();
        private WebApplication _server;

        public ViewModelsFixture()
        {
            using (var key = RSA.Create(2048))
            using (var created = new CertificateRequest("CN=Wizard Test Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                Certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            }
        }

        public X509Certificate2 Certificate { get; }

        public SignatureCodeIssuer Issuer { get; private set; }

        public string ServerUrl => _server.Urls.Single();

        public async Task InitializeAsync()
        {
            var samplePath = Path.Combine(AppContext.BaseDirectory, "sample-data");
            foreach (var file in Directory.GetFiles(samplePath, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(_root, Path.GetRelativePath(samplePath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            _server = SigningServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", _root, "--keys", Path.Combine(_root, "keys") });
            await _server.StartAsync();
            Issuer = _server.Services.GetRequiredService<SignatureCodeIssuer>();
            WriteLatestVersion("0.1");
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(Certificate);
            }
        }

        /// <summary>
        /// Sets the latest version the server offers; its installer cannot be downloaded.
        /// </summary>
        public void WriteLatestVersion(string version)
        {
            File.WriteAllText(Path.Combine(_root, "update.json"), "{\"version\":\"" + version + "\",\"downloadUrl\":\"" + ServerUrl + "/setup.exe\",\"metadata\":{}}");
        }

        /// <summary>
        /// Registers the services as CompositionRoot does, with <paramref name="host"/> for the WPF and operating system
        /// services, then initializes them as the application's start does, the setup having written the server address.
        /// </summary>
        public async Task<IUnityContainer> CreateContainerAsync(TestHost host)
        {
            var appInfo = new TestAppInfoProvider();
            _appInfos.Add(appInfo);
            var keys = Directory.CreateDirectory(Path.Combine(appInfo.GetUserAppDataPath(), JwtSigningKeyProvider.KeysFolderName));
            File.Copy(Issuer.KeyFilePath, Path.Combine(keys.FullName, Path.GetFileName(Issuer.KeyFilePath)));
            host.AppInfo = appInfo;

            var container = new UnityContainer();
            container.RegisterSingleton<ITimeService, SystemTimeService>();
            container.RegisterSingleton<ISettingsProvider, SettingsProvider>();
            container.RegisterSingleton<ILoggerFactory, Log4NetLoggerFactory>();
            container.RegisterSingleton<IFileSystemProvider, FileSystemProvider>();
            container.RegisterInstance<IFileSelectionProvider>(host);
            container.RegisterSingleton<IMessenger, Messenger>();
            container.RegisterSingleton<ICommandManagerService, CommandManagerService>();
            container.RegisterSingleton<IReadOnlyServerSettingsProvider, ReadOnlyServerSettingsProvider>();
            container.RegisterSingleton<IHttpHandlerFactory, HttpHandlerFactory>();
            container.RegisterSingleton<IApiContextResolver, ApiContextResolver>();
            container.RegisterSingleton<ISleeper, Sleeper>();
            container.RegisterSingleton<ITimer, Timer>();
            container.RegisterSingleton<IAutoConfigProxyProvider, AutoConfigProxyProvider>();
            container.RegisterSingleton<IPostFilesRelativeUrlFixer, PostFilesRelativeUrlFixer>();
            container.RegisterSingleton<ITimeoutFactory, TimeoutFactory>();
            container.RegisterSingleton<IConnectionAwaiterFactory, ConnectionAwaiterFactory>();
            container.RegisterSingleton<IOAuthAuthenticationProvider, OAuthAuthenticationProvider>();
            container.RegisterSingleton<IOAuthTokenProvider, OAuthTokenProvider>();
            container.RegisterSingleton<IQueryStringParser, QueryStringParser>();
            container.RegisterSingleton<IGuidProvider, GuidProvider>();
            container.RegisterSingleton<IOAuthCredentialsStore, OAuthCredentialsStore>();
            container.RegisterSingleton<INetworkStatusMonitor, NetworkStatusMonitor>();
            container.RegisterSingleton<ILogExporter, LogExporter>();
            container.RegisterSingleton<IAppInfoLogger, AppInfoLogger>();
            container.RegisterSingleton<IAwaitableTimerFactory, AwaitableTimerFactory>();
            container.RegisterSingleton<ILanguageService, LanguageService>();
            container.RegisterSingleton<CommunicationService>();
            container.RegisterSingleton<ICommunicationServiceInternal, CommunicationService>();
            container.RegisterSingleton<ICommunicationService, CommunicationService>();
            container.RegisterSingleton<IServerConnectivityDetectionService, CommunicationService>();
            container.RegisterSingleton<CoreProxyAuthenticator>();
            container.RegisterSingleton<ICoreProxyAuthenticator, CoreProxyAuthenticator>();
            container.RegisterSingleton<IRequestHelper, RequestHelper>();
            container.RegisterSingleton<IProxyInitializationService, ProxyInitializationService>();
            container.RegisterSingleton<IProxyAuthenticator, CoreProxyAuthenticator>();
            container.RegisterSingleton<INetworkAppSettingsChangeNotifier, NetworkAppSettingsChangeNotifier>();
            container.RegisterSingleton<IJwtValidator, JwtValidator>();
            container.RegisterSingleton<IJwtSigningKeyProvider, JwtSigningKeyProvider>();
            container.RegisterSingleton<IUpdater, CommandLineUpdater>();
            container.RegisterType<IServerEventListener, WebSocketServerEventListener>("default");
            container.RegisterType<IServerEventListener, LongPollingServerEventListener>("fallback");
            container.RegisterInstance<IApplication>(host);
            container.RegisterSingleton<IUpdateManager, SignUpdateManager>();
            container.RegisterType<MainWindowViewModel>(new ContainerControlledLifetimeManager());
            container.RegisterSingleton<IRegistrationService, RegistrationService>();
            container.RegisterSingleton<IDocumentsSigningProvider, DocumentsSigningProvider>();
            container.RegisterSingleton<SignatureCodeDecoder, SignatureCodeDecoder>();
            container.RegisterSingleton<SignatureCodePageViewModel>();
            container.RegisterSingleton<SigningProcess>();
            container.RegisterSingleton<ProgressEventManager>();
            container.RegisterSingleton<ISignatureProgressHelper, ProgressEventManager>();
            container.RegisterSingleton<ISignatureProgressProvider, ProgressEventManager>();
            container.RegisterSingleton<ISigningCommunicationService, SigningCommunicationService>();
            container.RegisterSingleton<IPinnedPublicKeyProvider, PinnedPublicKeyProvider>();
            container.RegisterInstance<IDataProtectionService>(host);
            container.RegisterInstance<IDeviceInfoProvider>(new TestDeviceInfoProvider());
            container.RegisterInstance<ILauncher>(host);
            container.RegisterFactory<IInterop>(_ => null);
            container.RegisterFactory<ISignatureService>(_ => null);
            container.RegisterInstance<IDispatcherService>(host);
            container.RegisterInstance<IAppInfoProvider>(appInfo);
            container.RegisterSingleton<ICertificatesService, CertificatesService>();
            container.RegisterInstance<ICursorService>(host);
            container.RegisterInstance<ICertificateSelectionUI>(host);
            container.RegisterSingleton<ICertificatesStore, CertificatesStore>();
            container.RegisterInstance<IDialogService>(host);

            await container.Resolve<IDeviceInfoProvider>().InitializeAsync();
            await container.Resolve<ISettingsProvider>().LoadAsync();
            container.Resolve<IJwtSigningKeyProvider>().Initialize();
            DelegateCommandBase.SetCommandManagerService(container.Resolve<ICommandManagerService>());
            container.Resolve<ISettingsProvider>().GetSettings<ServerSettings>().ServerUrl = ServerUrl;
            return container;
        }

        public async Task DisposeAsync()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(Certificate);
            }
            await _server.DisposeAsync();
            Directory.Delete(_root, true);
            _appInfos.ForEach(a => Directory.Delete(a.Root, true));
        }
    }

    /// <summary>
    /// Base of the view model tests: a container per test, its main window view model and the wizard's steps.
    /// </summary>
    [Collection(ViewModelsCollection.Name)]
    public abstract class ViewModelTestsBase
    {
        protected ViewModelTestsBase(ViewModelsFixture fixture)
        {
            Fixture = fixture;
        }

        protected ViewModelsFixture Fixture { get; }

        protected TestHost Host { get; } = new TestHost();

        protected IUnityContainer Container { get; private set; }

        protected async Task<MainWindowViewModel> StartAsync()
        {
            Container = await Fixture.CreateContainerAsync(Host);
            var main = Container.Resolve<MainWindowViewModel>();
            await main.LoadAsync();
            return main;
        }

        /// <summary>
        /// Types a signature code for the application and the folder, and moves on to the documents.
        /// </summary>
        protected async Task<MainWindowViewModel> EnterCodeAsync(string folderId)
        {
            var main = await StartAsync();
            ((SignatureCodePageViewModel)main.CurrentPage).SignatureCode = Fixture.Issuer.Issue(ViewModelsFixture.AppCode, folderId, TimeSpan.FromMinutes(5));
            await NextAsync(main);
            return main;
        }

        protected static Task NextAsync(MainWindowViewModel main)
        {
            Assert.True(main.NextCommand.CanExecute(null));
            return ((AsyncDelegateCommand)main.NextCommand).ExecuteAsync();
        }
    }
}
