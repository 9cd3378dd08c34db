/*
 * Wires the app's services into a Unity container and then starts some of them. RegisterServices
 * maps interfaces to implementations, mostly as singletons, and resolves one service early.
 * InitializeServicesAsync then resolves several of those registrations and runs their startup work
 * in sequence. RegisterServices must run first on the same container, because
 * InitializeServicesAsync only resolves types that RegisterServices has mapped.
 */
using ZenvoTro.Business;
using ZenvoTro.Business.Jwt;
using ZenvoTro.CommonUI;
using ZenvoTro.CommonUI.Services;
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
using ZenvoTro.Windows.Business;
using ZenvoTro.Windows.Win32;
using SelbeVia.App.Services;
using SelbeVia.Business;
using SelbeVia.Business.Models;
using SelbeVia.Business.Services;
using SelbeVia.Business.Update;
using SelbeVia.Communication;
using SelbeVia.Communication.Services;
using SelbeVia.Core.Business;
using SelbeVia.Core.Models;
using SelbeVia.ViewModels;
using SelbeVia.ViewModels.Services;
using System;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using Unity.Injection;
using Unity.Interception.ContainerIntegration;
using Unity.Lifetime;

namespace SelbeVia.App
{
    /// <summary>
    /// Static holder with no state of its own. Every call works only on the container passed in.
    /// </summary>
    public static class CompositionRoot
    {
        /// <summary>
        /// Register services in the container.
        /// When you need the same instance accross the whole application, use RegisterSingleton.
        /// </summary>
        /// <see href="https://msdn.microsoft.com/en-us/library/microsoft.practices.unity.iunitycontainer.registersingleton(v=pandp.30).aspx"/>
        /// <param name="container">The containter</param>
        public static void RegisterServices(IUnityContainer container)
        {
            // Each mapping below makes the container build the implementation on first resolve and
            // return that cached object on later resolves of the same registration. Constructor
            // dependencies are resolved from this container when that first object is built, so
            // the order of these lines does not matter until something is resolved.
            container.RegisterSingleton<ITimeService, SystemTimeService>();
            container.RegisterSingleton<ISettingsProvider, SettingsProvider>();
            container.RegisterSingleton<ILoggerFactory, Log4NetLoggerFactory>();
            container.RegisterSingleton<IFileSystemProvider, FileSystemProvider>();
            container.RegisterSingleton<IFileSelectionProvider, FileSelectionProvider>();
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
            container.RegisterSingleton<IFileSystemProvider, FileSystemProvider>();
            // Registers the concrete CommunicationService as its own singleton so it can be
            // resolved by class. The next lines map several of its interfaces to it, so resolving
            // any of those interfaces yields a CommunicationService object.
            container.RegisterSingleton<CommunicationService>();
            container.RegisterSingleton<ICommunicationServiceInternal, CommunicationService>();
            container.RegisterSingleton<ICommunicationService, CommunicationService>();
            container.RegisterSingleton<IConnectionInfo, CommunicationService>();
            container.RegisterSingleton<IServerConnectivityDetectionService, CommunicationService>();
            // Same pattern as CommunicationService: the concrete class is registered directly, and
            // the authenticator interfaces below map to it.
            container.RegisterSingleton<CoreProxyAuthenticator>();
            container.RegisterSingleton<ICoreProxyAuthenticator, CoreProxyAuthenticator>();
            container.RegisterSingleton<IRequestHelper, RequestHelper>();
            container.RegisterSingleton<IProxyInitializationService, ProxyInitializationService>();
            container.RegisterSingleton<IProxyAuthenticator, CoreProxyAuthenticator>();
            container.RegisterSingleton<INetworkAppSettingsChangeNotifier, NetworkAppSettingsChangeNotifier>();
            container.RegisterSingleton<IJwtValidator, JwtValidator>();
            container.RegisterSingleton<IJwtSigningKeyProvider, JwtSigningKeyProvider>();
            container.RegisterSingleton<IUpdater, CommandLineUpdater>();

            // Server event listener (we use the app settings to decide which realtime mode to use)
            container.RegisterType<IServerEventListener, WebSocketServerEventListener>("default");
            container.RegisterType<IServerEventListener, LongPollingServerEventListener>("fallback");

            // The factory reads Application.Current only when IApplication is first resolved, and
            // the singleton keeps that result, so resolving it before the WPF Application object
            // exists would cache that early value. InterfaceInterceptor wraps the object in a
            // proxy over IApplication that applies DispatcherInterceptor, which requires
            // Application.Current to implement IApplication.
            container.RegisterSingleton<IApplication>(new InjectionFactory(_ => Application.Current),
               new Interceptor<Unity.Interception.Interceptors.InstanceInterceptors.InterfaceInterception.InterfaceInterceptor>(),
               new InterceptionBehavior<DispatcherInterceptor>());
            container.RegisterSingleton<IUpdateManager, SignUpdateManager>();

            // Temp until we get a hook on objects deserialization
            container.RegisterType<MainWindowViewModel>(new ContainerControlledLifetimeManager());

            container.RegisterSingleton<IRegistrationService, RegistrationService>();
            container.RegisterSingleton<IDocumentsSigningProvider, DocumentsSigningProvider>();
            // Maps the concrete class to itself, so resolving SignatureCodeDecoder returns one
            // shared decoder.
            container.RegisterSingleton<SignatureCodeDecoder, SignatureCodeDecoder>();
            container.RegisterSingleton<SignatureCodePageViewModel>();
            container.RegisterSingleton<SigningProcess>();
            // ProgressEventManager is registered by class and, below, behind both progress
            // interfaces, so helper and provider callers both receive a ProgressEventManager.
            container.RegisterSingleton<ProgressEventManager>();
            container.RegisterSingleton<ISignatureProgressHelper, ProgressEventManager>();
            container.RegisterSingleton<ISignatureProgressProvider, ProgressEventManager>();
            container.RegisterSingleton<ISigningCommunicationService, SigningCommunicationService>();

            container.RegisterSingleton<IPinnedPublicKeyProvider, PinnedPublicKeyProvider>();
            container.RegisterSingleton<IDataProtectionService, DataProtectionService>();
            container.RegisterSingleton<IDeviceInfoProvider, DeviceInfoProvider>();
            container.RegisterSingleton<ILauncher, Launcher>();
            container.RegisterSingleton<IInterop, Interop>();
            container.RegisterSingleton<ISignatureService, SignatureService>();
            container.RegisterSingleton<IDispatcherService, ZenvoTro.CommonUI.DispatcherService>();
            container.RegisterSingleton<IAppInfoProvider, AppInfoProvider>();
            container.RegisterSingleton<ICertificatesService, CertificatesService>();
            container.RegisterSingleton<ICursorService, CursorService>();
            container.RegisterSingleton<ICertificateSelectionUI, CertificateSelectionUI>();
            container.RegisterSingleton<ICertificatesService, CertificatesService>();
            container.RegisterSingleton<ICertificatesStore, CertificatesStore>();

            // Allows to register more concrete service instead of IDialogService directly.
            // Check: https://msdn.microsoft.com/en-us/library/microsoft.practices.unity.iunitycontainer.registerinstance(v=pandp.30).aspx
            // And note for elements which only fits for class: "RegisterInstance(type, name, instance):None. Don't use this with concrete types - see the overload above. "
            IDialogService messageService = container.Resolve<MessageDialogService>();
            // The generic argument is inferred from the variable's declared type. The instance is
            // therefore registered under IDialogService rather than MessageDialogService, and
            // every later resolve of IDialogService returns this same object.
            container.RegisterInstance(messageService);

            // Register some interceptors for previously registered services.
            container.RegisterType<IApplication>(new InjectionFactory(_ => Application.Current),
                new Interceptor<Unity.Interception.Interceptors.InstanceInterceptors.InterfaceInterception.InterfaceInterceptor>(),
                new InterceptionBehavior<DispatcherInterceptor>());
        }

        /// <summary>
        /// Allows initialization of container services when it can not be done in the MainWindowViewModel
        /// </summary>
        /// <param name="container"></param>
        public static async Task InitializeServicesAsync(IUnityContainer container)
        {
            // Each step is awaited before the next one starts. If any step throws, the exception
            // reaches the caller and the remaining steps do not run. For example, a failed
            // device-info initialization leaves the settings unloaded.
            await container.Resolve<IDeviceInfoProvider>().InitializeAsync();
            await container.Resolve<ISettingsProvider>().LoadAsync();
            // Initialize is synchronous, so it runs only after the settings load above has
            // completed.
            container.Resolve<IJwtSigningKeyProvider>().Initialize();

            // Stores the command manager in a static member of DelegateCommandBase, so every
            // command in the process uses this container's singleton rather than one per
            // container.
            DelegateCommandBase.SetCommandManagerService(container.Resolve<ICommandManagerService>());
        }
    }
}
