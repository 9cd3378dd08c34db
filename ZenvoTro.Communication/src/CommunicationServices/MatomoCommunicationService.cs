/*
 * Sends usage analytics to a Matomo tracking endpoint as page views and named events.
 * InitializeAsync sets the base address and site id, then sets up the HTTP client and proxy
 * through the base class. GetBaseAddress returns that address, so InitializeAsync must complete
 * before either tracking method is called. Each tracking method builds a request from its
 * arguments plus app, device and screen details read at call time, then hands it to the inherited
 * SendAsync along with ParseError. The event request carries the same fields as a page view, plus
 * event fields.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Communication.HttpHandlers.RequestLogging;
using ZenvoTro.Communication.Requests;
using ZenvoTro.Communication.Requests.Matomo;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;
using ZenvoTro.Util.Threading;
using ZenvoTro.Util.Unity;

namespace ZenvoTro.Communication.CommunicationServices
{
    public class MatomoCommunicationService : CommunicationServiceBase, IMatomoCommunicationService
    {
        /// <summary>
        /// One Random shared by all instances; each request takes its Rand value from it.
        /// </summary>
        private static readonly Random _random = new Random();

        private readonly ILogger _logger;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IScreenResolutionProvider _screenResolutionProvider;

        /// <summary>
        /// Null until InitializeAsync runs; GetBaseAddress returns it as is.
        /// </summary>
        private Uri _matomoBaseAdress;
        /// <summary>
        /// Copied into SiteId of every request, so it is null if tracking runs before
        /// InitializeAsync.
        /// </summary>
        private string _siteId;

        /// <summary>
        /// Passes the shared networking dependencies to the base class and keeps only the providers
        /// it reads when filling request fields.
        /// </summary>
        public MatomoCommunicationService(
            ILoggerFactory loggerFactory,
            IDeviceInfoProvider deviceInfoProvider,
            IAppInfoProvider appInfoProvider,
            IReadOnlyServerSettingsProvider serverSettingsProvider,
            ITimeService timeService,
            IHttpHandlerFactory handlerFactory,
            ISleeper sleeper,
            IProxyInitializationService proxyInitializationService,
            IRequestHelper requestHelper,
            INetworkAppSettingsChangeNotifier networkSettingsChangeNotifier,
            ILanguageService languageService,
            IScreenResolutionProvider screenResolutionProvider,
            OptionalDependency<RequestLoggingHandler> requestLoggingHandlerProvider)
            : base(
                deviceInfoProvider,
                appInfoProvider,
                serverSettingsProvider,
                timeService,
                handlerFactory,
                requestHelper,
                sleeper,
                proxyInitializationService,
                loggerFactory,
                networkSettingsChangeNotifier,
                languageService,
                requestLoggingHandlerProvider)
        {
            _logger = loggerFactory.CreateLogger<MatomoCommunicationService>();
            _deviceInfoProvider = deviceInfoProvider;
            _appInfoProvider = appInfoProvider;
            _screenResolutionProvider = screenResolutionProvider;
        }

        protected override Uri GetBaseAddress()
        {
            return _matomoBaseAdress;
        }

        public async Task TrackPageViewAsync(string documentTitle, string workspace, string visitorId, string userId, string server, UserType? userType, CancellationToken cancellationToken)
        {
            // App, device and screen values are read on every call, so a changed screen resolution
            // appears in the next request; a missing user type or app version becomes null rather
            // than text.
            var trackActionRequest = new TrackActionRequest
            {
                DocumentTitle = documentTitle,
                Url = GetUrl(_appInfoProvider.AppId, documentTitle),
                Workspace = workspace,
                VisitorId = visitorId,
                UserId = userId,
                ProductName = _appInfoProvider.AppId,
                Server = server,
                SiteId = _siteId,
                UserType = userType?.ToString(),
                ProductVersion = _appInfoProvider.Version?.ToString(),
                ScreenResolution = SerializeResolution(_screenResolutionProvider.GetVirtualScreenResolution()),
                OSVersion = _deviceInfoProvider.OSVersion,
                DotnetReleaseKey = _deviceInfoProvider.DotNetReleaseKey,
                OfficeLicenseNames = _deviceInfoProvider.OfficeLicenseNames,
                Rand = _random.Next()
            };
            await SendAsync(trackActionRequest, ParseError, cancellationToken);
        }

        public async Task InitializeAsync()
        {
            // Both fields are assigned before the client and proxy setup is awaited, so they are
            // already set while that setup runs.
            _matomoBaseAdress = new Uri("https://analytics.example");
            _siteId = "MATOMO_SITE_ID";
            await InitializeClientAndProxyAsync();
        }

        public async Task TrackEventAsync(string documentTitle, string workspace, string visitorId, string userId, string server, UserType? userType, string eventCategory, string eventAction, string eventName, double? eventValue, CancellationToken cancellationToken)
        {
            // Adds event category, action, name and value to the page-view fields; eventValue
            // stays null when none is given.
            var trackActionRequest = new EventTrackingRequest
            {
                DocumentTitle = documentTitle,
                Url = GetUrl(_appInfoProvider.AppId, documentTitle),
                Workspace = workspace,
                VisitorId = visitorId,
                UserId = userId,
                ProductName = _appInfoProvider.AppId,
                Server = server,
                SiteId = _siteId,
                UserType = userType?.ToString(),
                ProductVersion = _appInfoProvider.Version?.ToString(),
                ScreenResolution = SerializeResolution(_screenResolutionProvider.GetVirtualScreenResolution()),
                OSVersion = _deviceInfoProvider.OSVersion,
                DotnetReleaseKey = _deviceInfoProvider.DotNetReleaseKey,
                OfficeLicenseNames = _deviceInfoProvider.OfficeLicenseNames,
                EventAction = eventAction,
                EventCategory = eventCategory,
                EventName = eventName,
                EventValue = eventValue,
                Rand = _random.Next()
            };
            await SendAsync(trackActionRequest, ParseError, cancellationToken);
        }

        /// <summary>
        /// Writes Item1, then x, then Item2, so (1920, 1080) becomes 1920x1080.
        /// </summary>
        private static string SerializeResolution((int, int) resolution)
        {
            return $"{resolution.Item1}x{resolution.Item2}";
        }

        private static string GetUrl(string productName, string documentTitle)
        {
            return "http://" + productName + "/" + documentTitle.Replace(" ", "-").ToLowerInvariant();
        }
    }
}
