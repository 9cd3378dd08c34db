/*
 * Holds a minimal service built on CommunicationServiceBase and the fakes it needs, shared by the
 * communication tests. AddNoteRequest describes one call through attributes: the method, the API
 * context "api", a path and query template filled from its properties, and a header; NoteDTO is
 * its answer. Create fills a Unity container with the logger, sleeper, timing, connectivity and
 * proxy-authentication instances that HttpHandlerFactory and OptionalDependency resolve from, maps
 * "api" to "/api/" and hands everything to the base class. AddNoteAsync sends a request and passes
 * failures through ParseError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelbeVia.Tests.Core;
using Unity;
using ZenvoTro.Communication;
using ZenvoTro.Communication.CommunicationServices;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Threading;
using ZenvoTro.Util.Unity;

namespace SelbeVia.Tests.Communication
{
    /// <summary>
    /// {FolderId} and {Tag} are filled from the properties of those names, and
    /// HandleRequestPropertiesAs.Body sends the remaining properties as the JSON body.
    /// </summary>
    [HttpRequest("POST", "api", "folders/{FolderId}/notes?tag={Tag}", HandleRequestPropertiesAs.Body)]
    [HttpHeader("X-Folder", "{FolderId}")]
    public class AddNoteRequest : IRequest<NoteDTO>
    {
        /// <summary>
        /// Kept out of the body; this value reaches the server only through the URL and the
        /// X-Folder header.
        /// </summary>
        [JsonIgnore]
        public string FolderId { get; set; }

        [JsonIgnore]
        public string Tag { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class NoteDTO : IDTO
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class NoteServerException : Exception
    {
        public NoteServerException(string label, string message) : base(message)
        {
            Label = label;
        }

        public string Label { get; }
    }

    /// <summary>
    /// A service of the kind the applications write on <see cref="CommunicationServiceBase"/>: one API, its error body mapped to an exception.
    /// </summary>
    public class TestCommunicationService : CommunicationServiceBase
    {
        /// <summary>
        /// Static, so every service made by Create shares one app info instance.
        /// </summary>
        private static readonly TestAppInfoProvider AppInfo = new TestAppInfoProvider();
        private readonly Uri _baseAddress;

        private TestCommunicationService(Uri baseAddress, IReadOnlyServerSettingsProvider settingsProvider, IHttpHandlerFactory handlerFactory, IRequestHelper requestHelper, ISleeper sleeper, ILoggerFactory loggerFactory, OptionalDependency<RequestLoggingHandler> requestLoggingHandler)
            : base(new TestDeviceInfoProvider(), AppInfo, settingsProvider, new SystemTimeService(), handlerFactory, requestHelper, sleeper, new ProxyInitializationService(null), loggerFactory, new NetworkAppSettingsChangeNotifier(), new TestLanguageService(), requestLoggingHandler)
        {
            _baseAddress = baseAddress;
        }

        public static TestCommunicationService Create(string serverUrl, ISleeper sleeper = null, ServerSettings settings = null, ICoreProxyAuthenticator proxyAuthenticator = null)
        {
            var loggerFactory = new TestLoggerFactory();
            var container = new UnityContainer();
            container.RegisterInstance<ILoggerFactory>(loggerFactory);
            // The ?? expression has the type ISleeper, so the instance is registered as ISleeper,
            // the type resolved below. Likewise, the authenticator is registered as
            // ICoreProxyAuthenticator.
            container.RegisterInstance(sleeper ?? new Sleeper());
            container.RegisterInstance<ITimeService>(new SystemTimeService());
            container.RegisterInstance<ITimeoutFactory>(new TimeoutFactory());
            container.RegisterInstance<IConnectionAwaiterFactory>(new ConnectionAwaiterFactory(new NetworkStatusMonitor()));
            container.RegisterInstance(proxyAuthenticator ?? new CoreProxyAuthenticator(null, loggerFactory));
            var contexts = new ApiContextResolver();
            // Gives requests in the "api" context the base path /api/, so the template becomes
            // /api/folders/{FolderId}/notes.
            contexts.SetApiContext("api", "/api/");
            // A null settings argument becomes an empty ServerSettings.
            return new TestCommunicationService(new Uri(serverUrl), new TestServerSettingsProvider(settings ?? new ServerSettings()), new HttpHandlerFactory(container),
                new RequestHelper(contexts), container.Resolve<ISleeper>(), loggerFactory, new OptionalDependency<RequestLoggingHandler>(container));
        }

        public Task<NoteDTO> AddNoteAsync(AddNoteRequest request)
        {
            return SendAsync(request, ParseError);
        }

        protected override Uri GetBaseAddress()
        {
            return _baseAddress;
        }

        protected override Exception ParseError(string responseErrorBody, HttpStatusCode httpStatusCode, Exception originalException)
        {
            // Reads errorMsg and errorLabel from the body. error is null when the body holds no
            // JSON object, and errorLabel is null when that field is absent; either case falls
            // back to the base mapping.
            var error = JsonConvert.DeserializeAnonymousType(responseErrorBody, new { errorMsg = "", errorLabel = "" });
            return error?.errorLabel == null ? base.ParseError(responseErrorBody, httpStatusCode, originalException) : new NoteServerException(error.errorLabel, error.errorMsg);
        }
    }

    public class TestSleeper : ISleeper
    {
        public List<TimeSpan> Delays { get; } = new List<TimeSpan>();

        public Task SleepAsync(TimeSpan delay, CancellationToken cancellationToken)
        {
            // Records the delay and returns at once, so retries run without a real wait.
            Delays.Add(delay);
            return Task.CompletedTask;
        }
    }

    public class TestServerSettingsProvider : IReadOnlyServerSettingsProvider
    {
        private readonly ServerSettings _settings;

        public TestServerSettingsProvider(ServerSettings settings)
        {
            _settings = settings;
        }

        public IReadOnlyServerSettings GetSettings() => _settings;
    }

    public class TestLoggerFactory : ILoggerFactory
    {
        public ILogger CreateLogger(Type type) => Logger.ForType(type);

        public void ArchivePreviousLogs()
        {
        }

        public void SetDetailedLogLevel(bool enableDetailedLogLevel)
        {
        }
    }

    public class TestLanguageService : ILanguageService
    {
        /// <summary>
        /// The only available language is the current one, fr-FR by default, which requests send as
        /// Accept-Language.
        /// </summary>
        public IList<CultureInfo> AvailableLanguages => new[] { CurrentLanguage };
        public CultureInfo CurrentLanguage { get; set; } = new CultureInfo("fr-FR");
        public CultureInfo GetClosestMatchingCulture(CultureInfo culture) => CurrentLanguage;
    }

    public class TestDeviceInfoProvider : IDeviceInfoProvider
    {
        public Task InitializeAsync() => Task.CompletedTask;
        public string DeviceId => "device-1";
        public string DeviceName => "test-device";
        public string DeviceType => "PC";
        public string OperatingSystem => "Linux";
        /// <summary>
        /// OperatingSystem and OSVersion make up the "(Linux 6.1)" part of the User-Agent header.
        /// </summary>
        public string OSVersion => "6.1";
        public Version OSVersionNumber => new Version(6, 1);
        public string DotNetReleaseKey => null;
        public string OfficeLicenseNames => null;
    }
}
