/*
 * Hosts the signing server in-process for tests and builds Unity containers wired like the
 * application's. InitializeAsync copies the sample data under the fixture's root and starts the
 * server on a free loopback port with a middleware that records each request. It then takes the
 * server's code issuer, installs the signer certificate in the current user's personal store and
 * creates a ready service. DisposeAsync removes the store entry, stops the server and deletes
 * every temporary root. CreateContainerAsync needs InitializeAsync first, because it reads the
 * server address and the issuer's key file, and the derived fixtures only choose the certificate
 * subject.
 */
using System;
using System.Collections.Concurrent;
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
using SelbeVia.Core.Settings;
using SelbeVia.Tests.Communication;
using SelbeVia.Tests.Core;
using SelbeVia.Tests.ViewModels;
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
using ZenvoTro.Util.Threading;
using ITimer = ZenvoTro.Core.ITimer;
using Timer = ZenvoTro.Business.Timer;

namespace SelbeVia.Tests
{
    /// <summary>
    /// The signing server stand-in on 127.0.0.1 (free port) over a copy of its sample data, writing its code key into the
    /// <c>keys</c> folder of <see cref="AppInfo"/>; a signer certificate in CurrentUser\My; containers registered as
    /// CompositionRoot registers them.
    /// </summary>
    public class SigningServerFixture : IAsyncLifetime
    {
        /// <summary>
        /// The application code given to shared containers. The tests expect the server's sample
        /// data to know it.
        /// </summary>
        public const string AppCode = "DEMO-APP";

        /// <summary>
        /// Every app info whose root DisposeAsync deletes: the shared one, plus one for each host
        /// container.
        /// </summary>
        private readonly List<TestAppInfoProvider> _appInfos = new List<TestAppInfoProvider>();
        /// <summary>
        /// Set by InitializeAsync, so ServerUrl and CreateContainerAsync only work after it has
        /// run.
        /// </summary>
        private WebApplication _server;

        public SigningServerFixture() : this("CN=Test Signer")
        {
        }

        /// <summary>
        /// Creates a self-signed RSA 2048 certificate valid from a day before now to a day after.
        /// It then reloads it from a PFX export with persisted, exportable keys, so the private key
        /// stays usable once the certificate is added to the store.
        /// </summary>
        protected SigningServerFixture(string subject)
        {
            using (var key = RSA.Create(2048))
            using (var created = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                Certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            }
            // Property initializers run before the constructor body, so AppInfo is already set
            // here.
            _appInfos.Add(AppInfo);
        }

        public TestAppInfoProvider AppInfo { get; } = new TestAppInfoProvider();

        /// <summary>
        /// The server's working copy of the sample data. Tests rewrite files here, such as
        /// update.json, to change what the server answers.
        /// </summary>
        public string DataPath => Path.Combine(AppInfo.Root, "data");

        public X509Certificate2 Certificate { get; }

        /// <summary>
        /// What the application passes as the signer's public key: the base64 DER of the certificate.
        /// </summary>
        public string PublicKey => Convert.ToBase64String(Certificate.Export(X509ContentType.Cert));

        public SignatureCodeIssuer Issuer { get; private set; }

        /// <summary>
        /// The method and path of each request the server received.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The server binds to port 0, so its real address exists only after start, and Single
        /// expects exactly one bound address.
        /// </summary>
        public string ServerUrl => _server.Urls.Single();

        public ISigningCommunicationService Service { get; private set; }

        public async Task InitializeAsync()
        {
            // Sample files are read from the test output folder. Each is copied under DataPath
            // with its relative path kept, and its directory is created first.
            var samplePath = Path.Combine(AppContext.BaseDirectory, "sample-data");
            foreach (var file in Directory.GetFiles(samplePath, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(DataPath, Path.GetRelativePath(samplePath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            // The server writes its code key into the keys folder under the shared app info's user
            // data. Containers on AppInfo therefore find the key that the server's codes are
            // checked against.
            _server = SigningServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", DataPath, "--keys", Path.Combine(AppInfo.GetUserAppDataPath(), JwtSigningKeyProvider.KeysFolderName) });
            // Each recorded entry is the method, a space and the request path, with no host or
            // query string. Tests match entries as plain strings.
            _server.Use(async (context, next) =>
            {
                Requests.Enqueue(context.Request.Method + " " + context.Request.Path);
                await next(context);
            });
            await _server.StartAsync();
            // The issuer is taken from the running server's services, so Issuer stays null until
            // InitializeAsync has started the server.
            Issuer = _server.Services.GetRequiredService<SignatureCodeIssuer>();
            // The certificate goes into CurrentUser\My so that the signing tests, which pass its
            // thumbprint, can have it found there.
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(Certificate);
            }
            // The ready service comes from a shared container pointed at this server, with its
            // temporary folder under temp.
            Service = await CreateServiceAsync(ServerUrl);
        }

        /// <summary>
        /// Sets the latest version the server offers; its installer cannot be downloaded.
        /// </summary>
        public void WriteLatestVersion(string version)
        {
            // The version is spliced into the JSON text unescaped, so it must not contain quotes
            // or backslashes.
            File.WriteAllText(Path.Combine(DataPath, "update.json"), "{\"version\":\"" + version + "\",\"downloadUrl\":\"" + ServerUrl + "/setup.exe\",\"metadata\":{}}");
        }

        /// <summary>
        /// Registers the services as CompositionRoot does, with <paramref name="host"/> for the WPF and operating system
        /// services, then initializes them as the application's start does, the setup having written the server address.
        /// A host gets its own application data with the server's code key; without one the container shares
        /// <see cref="AppInfo"/>, with the application code and temporary folder set.
        /// </summary>
        public async Task<IUnityContainer> CreateContainerAsync(TestHost host = null)
        {
            // Copying the issuer's key file into a host's keys folder keeps codes from Issuer
            // valid in that container. Recording the new app info lets DisposeAsync delete its
            // root.
            var shared = host == null;
            host = host ?? new TestHost { AppInfo = AppInfo };
            if (!shared)
            {
                _appInfos.Add(host.AppInfo = new TestAppInfoProvider());
                var keys = Directory.CreateDirectory(Path.Combine(host.AppInfo.GetUserAppDataPath(), JwtSigningKeyProvider.KeysFolderName));
                File.Copy(Issuer.KeyFilePath, Path.Combine(keys.FullName, Path.GetFileName(Issuer.KeyFilePath)));
            }

            // The host object answers for each interface registered here with RegisterInstance.
            // Interop and the signature service are registered with factories that return null.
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
            // The two event listeners are registered under the names "default" and "fallback", so
            // each is resolved by its name.
            container.RegisterType<IServerEventListener, WebSocketServerEventListener>("default");
            container.RegisterType<IServerEventListener, LongPollingServerEventListener>("fallback");
            container.RegisterInstance<IApplication>(host);
            container.RegisterSingleton<IUpdateManager, SignUpdateManager>();
            // ContainerControlledLifetimeManager keeps one main window view model per container.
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
            container.RegisterInstance<IAppInfoProvider>(host.AppInfo);
            container.RegisterSingleton<ICertificatesService, CertificatesService>();
            container.RegisterInstance<ICursorService>(host);
            container.RegisterInstance<ICertificateSelectionUI>(host);
            container.RegisterSingleton<ICertificatesStore, CertificatesStore>();
            container.RegisterInstance<IDialogService>(host);

            // Startup order: device info first, then settings loaded from the app data, then the
            // JWT key provider. The server address is set after loading, so it overrides whatever
            // the settings file held.
            await container.Resolve<IDeviceInfoProvider>().InitializeAsync();
            var settings = container.Resolve<ISettingsProvider>();
            await settings.LoadAsync();
            container.Resolve<IJwtSigningKeyProvider>().Initialize();
            settings.GetSettings<ServerSettings>().ServerUrl = ServerUrl;
            // Only shared containers get the application code and temporary folder. Host
            // containers keep whatever their settings hold, which the view model tests fill by
            // entering a signature code.
            if (shared)
            {
                settings.GetSettings<SignSettings>().ApplicationCode = AppCode;
                settings.GetSettings<SignSettings>().TemporaryFolderPath = AppInfo.GetUserAppDataPath();
            }
            return container;
        }

        /// <summary>
        /// The service of a container sharing <see cref="AppInfo"/>, talking to <paramref name="serverUrl"/> and downloading into <c>temp</c>.
        /// </summary>
        public async Task<ISigningCommunicationService> CreateServiceAsync(string serverUrl)
        {
            // The server address set by CreateContainerAsync is overridden afterwards, so the
            // returned service talks to serverUrl.
            var container = await CreateContainerAsync();
            var settings = container.Resolve<ISettingsProvider>();
            settings.GetSettings<ServerSettings>().ServerUrl = serverUrl;
            settings.GetSettings<SignSettings>().TemporaryFolderPath = Path.Combine(AppInfo.Root, "temp");
            return container.Resolve<ISigningCommunicationService>();
        }

        /// <summary>
        /// Signs the bytes of a digest to sign as the application's certificates service does.
        /// </summary>
        public string Sign(string digestToSign)
        {
            // GetRSAPrivateKey gives a key object that is disposed after use. The data is signed
            // with SHA-256 and PKCS#1 v1.5 padding, the scheme used to create the certificate.
            using (RSA key = Certificate.GetRSAPrivateKey())
            {
                return Convert.ToBase64String(key.SignData(Convert.FromBase64String(digestToSign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        /// <summary>
        /// Removes the certificate from the personal store first, then stops the server and deletes
        /// every recorded root, including those of host containers.
        /// </summary>
        public async Task DisposeAsync()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(Certificate);
            }
            await _server.DisposeAsync();
            _appInfos.ForEach(a => Directory.Delete(a.Root, true));
        }
    }

    /// <summary>
    /// Business tests sign as CN=SelbeVia Test Signer, the subject their signed copies are expected
    /// to name.
    /// </summary>
    public class BusinessFixture : SigningServerFixture
    {
        public BusinessFixture() : base("CN=SelbeVia Test Signer")
        {
        }
    }

    /// <summary>
    /// The fixture shared by the view model tests, which run one at a time.
    /// </summary>
    [CollectionDefinition("ViewModels")]
    public class ViewModelsFixture : SigningServerFixture, ICollectionFixture<ViewModelsFixture>
    {
        /// <summary>
        /// As its own collection fixture, it gives every class of the ViewModels collection one
        /// shared server and signer.
        /// </summary>
        public ViewModelsFixture() : base("CN=Wizard Test Signer")
        {
        }
    }

    /// <summary>
    /// Base of the view model tests: a container per test, its main window view model and the wizard's steps.
    /// </summary>
    [Collection("ViewModels")]
    public abstract class ViewModelTestsBase
    {
        /// <summary>
        /// Sets the latest version to 0.1, below the test app info's 1.0, so a start finds no
        /// update to offer.
        /// </summary>
        protected ViewModelTestsBase(ViewModelsFixture fixture)
        {
            Fixture = fixture;
            fixture.WriteLatestVersion("0.1");
        }

        protected ViewModelsFixture Fixture { get; }

        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets its own host and
        /// app data.
        /// </summary>
        protected TestHost Host { get; } = new TestHost();

        protected IUnityContainer Container { get; private set; }

        protected async Task<MainWindowViewModel> StartAsync()
        {
            Container = await Fixture.CreateContainerAsync(Host);
            // The command manager is set through a static method from this container before the
            // view model's commands are used.
            DelegateCommandBase.SetCommandManagerService(Container.Resolve<ICommandManagerService>());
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
            // The code goes into the current page, which the cast expects to be the signature code
            // page. Next then submits the code.
            await NextAsync(main);
            return main;
        }

        protected static Task NextAsync(MainWindowViewModel main)
        {
            // A disabled Next fails the test here, and the command is awaited so the page change
            // is complete on return.
            Assert.True(main.NextCommand.CanExecute(null));
            return ((AsyncDelegateCommand)main.NextCommand).ExecuteAsync();
        }
    }
}
