/*
 * Sends HTTP requests to a server through one shared HttpClient, built lazily, and turns error
 * answers into typed exceptions. GetClientAsync creates the client under an async lock on first
 * use, or again after a network settings change clears it. CreateClientAsync resolves the proxy
 * from the settings, checking candidates with CheckProxyAsync. It then wraps an HttpClientHandler
 * in cookie, timeout, retry, proxy authentication, subclass and progress handlers. Every send path
 * ends in the protected GetResponseMessageAsync, which records the last Authorization, raises
 * Unexpected401, reports Retry-After and throws through ParseError. Connectivity and proxy checks
 * use throwaway clients without the cookie, timeout, retry or progress handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Nito.AsyncEx;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Util;
using ZenvoTro.Util.Text;
using ZenvoTro.Util.Threading;
using ZenvoTro.Util.Unity;

namespace ZenvoTro.Communication.CommunicationServices
{
    /// <summary>
    /// Sends the requests of a server API through one shared client, whose handler chain (built by the
    /// <see cref="IHttpHandlerFactory"/>) handles proxy authentication, retries, timeouts and cookies.
    /// </summary>
    public abstract class CommunicationServiceBase : ICommunicationServiceBaseInternal, IServerConnectivityDetectionService, IConnectionInfo, IUnexpected401EventProvider
    {
        /// <summary>
        /// Request property under which SetupUploadRequest stores an upload progress callback; the
        /// progress handler built in CreateClientAsync looks it up on each send progress event.
        /// </summary>
        private const string UploadProgressPropertyKey = "ZenvoTro.Communication.UploadProgress";

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IReadOnlyServerSettingsProvider _serverSettingsProvider;
        private readonly ITimeService _timeService;
        private readonly IHttpHandlerFactory _handlerFactory;
        private readonly IRequestHelper _requestHelper;
        private readonly IProxyInitializationService _proxyInitializationService;
        private readonly ILanguageService _languageService;
        private readonly OptionalDependency<RequestLoggingHandler> _optionalRequestLoggingHandler;
        private readonly ILogger _logger;
        /// <summary>
        /// Cookies are kept here, not in HttpClientHandler (UseCookies is false), and this store
        /// outlives each rebuilt client, so cookies survive a network settings change until
        /// ClearCookies.
        /// </summary>
        private readonly ICookieStore _cookieStore = new CookieStore();
        /// <summary>
        /// Serializes building of _client, so concurrent first requests build a single client.
        /// </summary>
        private readonly AsyncLock _clientLock = new AsyncLock();
        /// <summary>
        /// Null until first use, and set back to null when the network settings change;
        /// GetClientAsync then rebuilds it on the next request.
        /// </summary>
        private HttpClient _client;
        private CookieHandler _cookieHandler;

        protected CommunicationServiceBase(IDeviceInfoProvider deviceInfoProvider, IAppInfoProvider appInfoProvider, IReadOnlyServerSettingsProvider serverSettingsProvider, ITimeService timeService, IHttpHandlerFactory handlerFactory, IRequestHelper requestHelper, ISleeper sleeper, IProxyInitializationService proxyInitializationService, ILoggerFactory loggerFactory, INetworkAppSettingsChangeNotifier networkSettingsChangeNotifier, ILanguageService languageService, OptionalDependency<RequestLoggingHandler> optionalRequestLoggingHandler)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _appInfoProvider = appInfoProvider;
            _serverSettingsProvider = serverSettingsProvider;
            _timeService = timeService;
            _handlerFactory = handlerFactory;
            _requestHelper = requestHelper;
            _proxyInitializationService = proxyInitializationService;
            _languageService = languageService;
            _optionalRequestLoggingHandler = optionalRequestLoggingHandler;
            _logger = loggerFactory.CreateLogger(GetType());

            // The next request builds a new client, with the proxy of the new settings
            networkSettingsChangeNotifier.Changed += (sender, e) => _client = null;
        }

        /// <inheritdoc />
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// Raised when the server refuses (401) a request sent with an authorization.
        /// </summary>
        public event EventHandler Unexpected401;

        /// <summary>
        /// The formatters requests are written and responses read with.
        /// </summary>
        protected MediaTypeFormatterCollection Formatters { get; } = new MediaTypeFormatterCollection();

        /// <inheritdoc />
        public JsonSerializerSettings SerializerSettings => Formatters.JsonFormatter.SerializerSettings;

        /// <inheritdoc />
        public Uri BaseUri => GetBaseAddress();

        /// <inheritdoc />
        public string Authorization { get; private set; }

        /// <inheritdoc />
        public string UserAgent => $"{_appInfoProvider.ProductName}/{_appInfoProvider.Version} ({_deviceInfoProvider.OperatingSystem} {_deviceInfoProvider.OSVersion})";

        /// <inheritdoc />
        public string DeviceId => _deviceInfoProvider.DeviceId;

        /// <inheritdoc />
        public IWebProxy Proxy { get; private set; }

        /// <inheritdoc />
        public string GetCookieHeader(Uri uri)
        {
            // Returns null until a client has been built, since _cookieHandler is set only in
            // CreateClientAsync.
            return _cookieHandler?.GetCookieHeader(uri);
        }

        /// <summary>
        /// Gets the address the relative URLs of the requests are resolved against; it must end with '/'.
        /// </summary>
        protected abstract Uri GetBaseAddress();

        /// <summary>
        /// Sets the default headers of a new client.
        /// </summary>
        protected virtual void ConfigureClient(HttpClient client)
        {
            // Added without validation, so the composed product, version and operating system text
            // is sent as it is.
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", UserAgent);
            // Expect: 100-continue is turned off only when the settings ask for it; otherwise the
            // client's default stays.
            if (_serverSettingsProvider.GetSettings().DisableExpect100Continue)
            {
                client.DefaultRequestHeaders.ExpectContinue = false;
            }

            // Accept-Language is added only for a current language with a non-empty name, and it
            // is fixed when the client is built, so a later language change reaches only a newly
            // built client.
            string language = _languageService.CurrentLanguage?.Name;
            if (!string.IsNullOrEmpty(language))
            {
                client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(language));
            }
        }

        /// <summary>
        /// Gets the handlers put in front of the chain of the shared client, the last one outermost.
        /// </summary>
        protected virtual IEnumerable<DelegatingHandler> GetAdditionalHandlers()
        {
            // None by default; the handlers an override returns are placed between the proxy
            // authentication handler and the progress handler.
            return Enumerable.Empty<DelegatingHandler>();
        }

        /// <inheritdoc />
        public virtual HttpRequestMessage CreateHttpRequest(HttpMethod method, string requestUri)
        {
            // The client resolves a relative requestUri against its BaseAddress. This method is
            // also the factory passed in the IRequest overload, so an override shapes requests
            // built from request classes as well.
            return new HttpRequestMessage(method, requestUri);
        }

        /// <inheritdoc />
        public HttpRequestMessage CreateHttpRequest(IRequest request)
        {
            return _requestHelper.CreateHttpRequest(request, Formatters.JsonFormatter, CreateHttpRequest);
        }

        /// <inheritdoc />
        public async Task InitializeClientAndProxyAsync()
        {
            // Unlike GetClientAsync, this always builds a new client and replaces the current one,
            // so the proxy is resolved again.
            using (await _clientLock.LockAsync().ConfigureAwait(false))
            {
                _client = await CreateClientAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets the shared client, creating it with the proxy of the settings on first use.
        /// </summary>
        protected async Task<HttpClient> GetClientAsync()
        {
            using (await _clientLock.LockAsync().ConfigureAwait(false))
            {
                // Built while the lock is held, so callers waiting on the lock meanwhile receive
                // the same instance.
                return _client ?? (_client = await CreateClientAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Called only while _clientLock is held, from InitializeClientAndProxyAsync and
        /// GetClientAsync.
        /// </summary>
        private async Task<HttpClient> CreateClientAsync()
        {
            Uri baseUri = GetBaseAddress();
            ProxyProfile profile = _proxyInitializationService.GetProfileFromSettings(_serverSettingsProvider);
            // Candidates are checked with CheckProxyAsync, which uses a light client and so never
            // waits on _clientLock; a null result means the system proxy.
            IWebProxy proxy = await _proxyInitializationService.GetProxyFromProfileAsync(profile, baseUri, CheckProxyAsync).ConfigureAwait(false);
            _proxyInitializationService.ConfigureSystemOrAutoProxy(_serverSettingsProvider, proxy, baseUri);
            // Set before the client exists, so ParseError and CheckServerConnectivityAsync use the
            // proxy of the latest build.
            Proxy = proxy;

            HttpMessageHandler handler = CreateClientHandler(proxy);
            // The logging handler, when one is registered, wraps the HttpClientHandler directly,
            // innermost, so it sees every attempt the retry handler sends.
            if (_optionalRequestLoggingHandler.HasValue)
            {
                handler = handler.DecorateWith(_optionalRequestLoggingHandler.GetDependencyOrDefault());
            }

            var cookieHandler = _handlerFactory.CreateCookieHandler(_cookieStore);
            var retryHandler = _handlerFactory.CreateRetryHandler(this);
            // Raised again with this service as sender, so subscribers keep working when the
            // handler is replaced by a rebuilt client.
            retryHandler.ConnectivityChanged += (sender, e) => ConnectivityChanged?.Invoke(this, e);
            var progressHandler = new ProgressMessageHandler();
            // The sender is the request being sent; a request without the property reports
            // nothing.
            progressHandler.HttpSendProgress += (sender, e) => ((HttpRequestMessage)sender).GetPropertyOrDefault<Action<HttpProgressEventArgs>>(UploadProgressPropertyKey)?.Invoke(e);

            // Outermost last: each retry goes through the timeout and cookie handlers again
            handler = handler.DecorateWith(cookieHandler)
                .DecorateWith(_handlerFactory.CreateTimeoutHandler())
                .DecorateWith(retryHandler)
                .DecorateWith(_handlerFactory.CreateProxyAuthenticationHandler(false))
                .DecorateWith(GetAdditionalHandlers())
                .DecorateWith(progressHandler);
            // Kept only after the chain is built, for GetCookieHeader.
            _cookieHandler = cookieHandler;

            // With an infinite client timeout, time limits come only from the timeout handler,
            // which SetupUploadRequest can turn off per request.
            var client = new HttpClient(handler) { BaseAddress = baseUri, Timeout = Timeout.InfiniteTimeSpan };
            ConfigureClient(client);
            _logger.Info().WithMessage($"Client created for {baseUri} ({(proxy == null ? "system proxy" : "proxy " + proxy.GetProxy(baseUri))})").Log();
            return client;
        }

        private HttpClientHandler CreateClientHandler(IWebProxy proxy)
        {
            // Cookies are off here because the cookie handler sends them; GZip and Deflate bodies
            // are decompressed before any outer handler sees them.
            var handler = new HttpClientHandler
            {
                UseCookies = false,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            };
            // With a null proxy, the handler keeps its defaults and goes through the system proxy.
            if (proxy != null)
            {
                handler.Proxy = proxy;
                handler.UseProxy = true;
            }

            // When the settings ask for it, any server certificate is accepted.
            if (_serverSettingsProvider.GetSettings().BypassServerCertificateCheck)
            {
                handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
            }

            return handler;
        }

        /// <summary>
        /// Creates a disposable client with only the proxy, for checks.
        /// </summary>
        /// <param name="proxy">The proxy, or <c>null</c> for the system proxy.</param>
        /// <param name="withProxyAuthentication">Whether a proxy asking for credentials prompts for them.</param>
        /// <param name="serverUrl">The server address, or <c>null</c> for <see cref="GetBaseAddress"/>.</param>
        protected HttpClient CreateNewLightClient(IWebProxy proxy, bool withProxyAuthentication, string serverUrl = null)
        {
            // There are no cookie, timeout, retry, progress or logging handlers, so a check sees
            // the plain answer through this proxy.
            HttpMessageHandler handler = CreateClientHandler(proxy);
            if (withProxyAuthentication)
            {
                handler = handler.DecorateWith(_handlerFactory.CreateProxyAuthenticationHandler(false));
            }

            var client = new HttpClient(handler) { BaseAddress = serverUrl == null ? GetBaseAddress() : new Uri(serverUrl.EnsureEndsWith("/")) };
            ConfigureClient(client);
            return client;
        }

        /// <summary>
        /// Checks that the server answers through a proxy.
        /// </summary>
        protected Task CheckProxyAsync(IWebProxy proxy, CancellationToken cancellationToken)
        {
            return CheckProxyAsync(proxy, null, cancellationToken);
        }

        /// <summary>
        /// Checks that the server at <paramref name="serverUrl"/> (<c>null</c> for <see cref="GetBaseAddress"/>) answers through a proxy.
        /// </summary>
        protected async Task CheckProxyAsync(IWebProxy proxy, string serverUrl, CancellationToken cancellationToken)
        {
            // The light client is disposed after each check.
            using (HttpClient client = CreateNewLightClient(proxy, false, serverUrl))
            {
                await CheckServerConnectivityCoreAsync(client, null, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public Task CheckProxyProfileAsync(ProxyProfile proxyProfile, CancellationToken cancellationToken = default)
        {
            return _proxyInitializationService.CheckProxyProfileAsync(proxyProfile, GetBaseAddress(), CheckProxyAsync, cancellationToken);
        }

        /// <inheritdoc />
        public async Task CheckServerConnectivityAsync(CancellationToken cancellationToken = default)
        {
            // Builds the client first, so that the check goes through the proxy of the current settings
            await GetClientAsync().ConfigureAwait(false);
            // Proxy was set while the client was built, so the check goes through the current
            // proxy, or through the system proxy when it is null.
            await CheckProxyAsync(Proxy, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<bool> TryCheckServerConnectivityAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A failure caused by the cancelled token is rethrown; any other failure is logged
                // and gives false.
                await CheckServerConnectivityAsync(cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                _logger.Debug().WithException(ex).WithMessage("The server cannot be reached").Log();
                return false;
            }
        }

        /// <summary>
        /// Sends the request that tells the server is reachable; by default any answer to a GET of the base address.
        /// </summary>
        protected virtual async Task CheckServerConnectivityCoreAsync(HttpClient client, Action<HttpRequestMessage> configureRequest = null, CancellationToken cancellationToken = default)
        {
            // An empty relative URI resolves to the base address itself.
            HttpRequestMessage request = CreateHttpRequest(HttpMethod.Get, "");
            configureRequest?.Invoke(request);
            // Errors are suppressed, so any HTTP status counts as reachable and only failures such
            // as NetworkException fail the check. Only headers are read, and the response is
            // disposed at once.
            using (await GetResponseMessageAsync(client, request, ParseError, true, null, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
            {
            }
        }

        /// <inheritdoc />
        public async Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request, ParseError parseError, bool suppressDefaultErrorHandling = false, Ref<TimeSpan> delayBeforeRetry = null, CancellationToken cancellationToken = default)
            where TResponse : class, IDTO
        {
            HttpClient client = await GetClientAsync().ConfigureAwait(false);
            using (HttpResponseMessage response = await SendHttpAsync(client, request, parseError, suppressDefaultErrorHandling, delayBeforeRetry, cancellationToken).ConfigureAwait(false))
            {
                // Read with Formatters, so SerializerSettings applies; the response is disposed
                // once the body is read.
                return await response.Content.ReadAsAsync<TResponse>(Formatters, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task SendAsync(IRequest request, ParseError parseError, CancellationToken cancellationToken = default)
        {
            HttpClient client = await GetClientAsync().ConfigureAwait(false);
            // Only success matters here; the body is disposed unread.
            using (await SendHttpAsync(client, request, parseError, false, null, cancellationToken).ConfigureAwait(false))
            {
            }
        }

        /// <summary>
        /// Sends a request class through a client.
        /// </summary>
        protected Task<HttpResponseMessage> SendHttpAsync(HttpClient client, IRequest request, ParseError parseError, bool suppressDefaultErrorHandling, Ref<TimeSpan> delayBeforeRetry, CancellationToken cancellationToken)
        {
            // ResponseContentRead buffers the whole body before the task completes.
            return GetResponseMessageAsync(client, CreateHttpRequest(request), parseError, suppressDefaultErrorHandling, delayBeforeRetry, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        /// <inheritdoc />
        public async Task<TResponse> GetResponseAsync<TResponse>(HttpRequestMessage request, ParseError parseError, CancellationToken cancellationToken = default)
        {
            // Default error handling applies: an error status throws before the body is read.
            using (HttpResponseMessage response = await GetResponseMessageAsync(request, parseError, cancellationToken: cancellationToken).ConfigureAwait(false))
            {
                return await response.Content.ReadAsAsync<TResponse>(Formatters, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task<HttpResponseMessage> GetResponseMessageAsync(HttpRequestMessage request, ParseError parseError, bool suppressDefaultErrorHandling = false, Ref<TimeSpan> delayBeforeRetry = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default)
        {
            HttpClient client = await GetClientAsync().ConfigureAwait(false);
            return await GetResponseMessageAsync(client, request, parseError, suppressDefaultErrorHandling, delayBeforeRetry, completionOption, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a message through a client; unless <paramref name="suppressDefaultErrorHandling"/> is set,
        /// an error answer is thrown as the exception <paramref name="parseError"/> (or else <see cref="ParseError"/>) makes of it.
        /// </summary>
        /// <param name="delayBeforeRetry">Receives the delay of the Retry-After header, zero without one.</param>
        protected async Task<HttpResponseMessage> GetResponseMessageAsync(HttpClient client, HttpRequestMessage request, ParseError parseError, bool suppressDefaultErrorHandling, Ref<TimeSpan> delayBeforeRetry, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            try
            {
                // Network-related HttpRequestExceptions become NetworkException; any other
                // exception, cancellation included, propagates unchanged.
                response = await client.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.IsNetworkRelatedError())
            {
                throw new NetworkException(ex.Message, ex);
            }

            // Remembers the last Authorization sent. A request without one keeps the previous
            // value, so only ClearAuthorization resets it.
            Authorization = request.Headers.Authorization?.ToString() ?? Authorization;
            // Raised only when the request carried an Authorization header, and raised even when
            // error handling is suppressed.
            if (response.StatusCode == HttpStatusCode.Unauthorized && request.Headers.Authorization != null)
            {
                Unexpected401?.Invoke(this, EventArgs.Empty);
            }

            // Set before the status check, so the caller gets the delay even when this call then
            // throws, as on a 429 or 503.
            if (delayBeforeRetry != null)
            {
                delayBeforeRetry.Value = GetRetryAfterDelay(response);
            }

            // On success or suppression, the caller owns the response and must dispose it;
            // otherwise it is disposed here once its body has been read into the exception.
            if (response.IsSuccessStatusCode || suppressDefaultErrorHandling)
            {
                return response;
            }

            using (response)
            {
                throw await GetErrorAsync(response, parseError).ConfigureAwait(false);
            }
        }

        private async Task<Exception> GetErrorAsync(HttpResponseMessage response, ParseError parseError)
        {
            HttpRequestException originalException = response.GetException();
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                // A parseError that returns null falls back to ParseError of this class. If either
                // one throws, that exception is wrapped with the body in ErrorBodyParsingException
                // and does not escape.
                return parseError?.Invoke(body, response.StatusCode, originalException) ?? ParseError(body, response.StatusCode, originalException);
            }
            catch (Exception parsingError)
            {
                return new ErrorBodyParsingException(parsingError, body, originalException);
            }
        }

        private TimeSpan GetRetryAfterDelay(HttpResponseMessage response)
        {
            RetryConditionHeaderValue retryAfter = response.Headers.RetryAfter;
            // Delta is preferred; a date becomes a span from the service clock. Retry-After: 120
            // gives two minutes; a date 30 seconds in the past gives -30 s and a missing header
            // gives null, and both become zero.
            TimeSpan? delay = retryAfter?.Delta ?? retryAfter?.Date - _timeService.UtcNow;
            return delay > TimeSpan.Zero ? delay.Value : TimeSpan.Zero;
        }

        /// <summary>
        /// Makes the exception of an error answer from its status.
        /// </summary>
        protected virtual Exception ParseError(string responseErrorBody, HttpStatusCode httpStatusCode, Exception originalException)
        {
            // Each typed exception keeps the original as inner. Any other status, such as 400 or
            // 403, becomes a ServerException with code Unknown.
            switch (httpStatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    return new InvalidCredentialsException(new AuthenticationHeaderValue[0], inner: originalException);
                case HttpStatusCode.NotFound:
                    return new ItemNotFoundException(new string[0], inner: originalException);
                case HttpStatusCode.ProxyAuthenticationRequired:
                    // Carries the proxy address used for the base URI, or null when the system
                    // proxy is in use.
                    return new ProxyAuthenticationRequiredException(Proxy?.GetProxy(BaseUri), originalException);
                case HttpStatusCode.RequestTimeout:
                    return new RequestTimeoutException(originalException);
                case HttpStatusCode.TooManyRequests:
                    return new TooManyRequestsException(originalException);
                case HttpStatusCode.InternalServerError:
                    return new InternalServerErrorException(inner: originalException);
                case HttpStatusCode.ServiceUnavailable:
                    return new ServiceUnavailableException(inner: originalException);
                default:
                    return new ServerException(originalException.Message, ServerExceptionCode.Unknown, originalException);
            }
        }

        /// <inheritdoc />
        public async Task<DownloadResponseMessage> GetDownloadResponseMessageAsync(Func<HttpRequestMessage> httpRequest, ParseError parseError, (long offset, string headerETag) resumptionInfo = default, CancellationToken cancellationToken = default)
        {
            HttpRequestMessage request = httpRequest();
            // Resumes only for a positive offset. Offset 1000 sends Range: bytes=1000-, and with
            // an ETag also If-Range, so a changed file comes back whole with 200 instead of the
            // remainder.
            if (resumptionInfo.offset > 0)
            {
                request.Headers.Range = new RangeHeaderValue(resumptionInfo.offset, null);
                if (resumptionInfo.headerETag != null)
                {
                    request.Headers.IfRange = new RangeConditionHeaderValue(resumptionInfo.headerETag);
                }
            }

            // Errors are suppressed so that 416 can be handled before the default mapping.
            HttpResponseMessage response = await GetResponseMessageAsync(request, parseError, true, null, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            // 416 means the offset is at or past the end, so the download counts as already
            // complete; the caller still receives and disposes the response.
            if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
            {
                return new DownloadResponseMessage(DownloadResponseStatus.DownloadAlreadyComplete, response);
            }

            if (!response.IsSuccessStatusCode)
            {
                using (response)
                {
                    throw await GetErrorAsync(response, parseError).ConfigureAwait(false);
                }
            }

            // Only the headers have been read; the body is streamed later by DownloadAsync, and
            // the caller disposes the response.
            return new DownloadResponseMessage(DownloadResponseStatus.ReadyToDownload, response);
        }

        /// <inheritdoc />
        public async Task DownloadAsync(HttpResponseMessage response, Stream outputStream, IProgress<TransferProgress> progress = null, CancellationToken cancellationToken = default)
        {
            // Without Content-Length, progress reports a null total.
            long? total = response.Content.Headers.ContentLength;
            using (Stream input = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
            {
                var buffer = new byte[81920];
                long transferred = 0;
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                {
                    await outputStream.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                    transferred += read;
                    // Reported after each chunk is written, with the running count, for example
                    // 81920 and then 163840 bytes.
                    progress?.Report(new TransferProgress(transferred, total));
                }
            }
        }

        /// <inheritdoc />
        public async Task DownloadAsync(string url, Stream outputStream, Action<HttpRequestMessage> configureRequest = null, Ref<string> suggestedFileName = null, IProgress<TransferProgress> progress = null, CancellationToken cancellationToken = default)
        {
            // A factory rather than a request, because GetDownloadResponseMessageAsync takes a
            // Func and builds the request itself.
            HttpRequestMessage CreateRequest()
            {
                HttpRequestMessage request = CreateHttpRequest(HttpMethod.Get, url);
                configureRequest?.Invoke(request);
                return request;
            }

            // No resumption info is given, so this is always a full download, with errors mapped
            // by ParseError.
            using (DownloadResponseMessage response = await GetDownloadResponseMessageAsync(CreateRequest, ParseError, cancellationToken: cancellationToken).ConfigureAwait(false))
            {
                if (suggestedFileName != null)
                {
                    ContentDispositionHeaderValue disposition = response.HttpResponseMessage.Content.Headers.ContentDisposition;
                    // FileNameStar, the extended form that can hold non-ASCII names, is preferred.
                    // The plain FileName has its quotes trimmed, so "report.pdf" becomes
                    // report.pdf; without the header the value is null.
                    suggestedFileName.Value = disposition?.FileNameStar ?? disposition?.FileName?.Trim('"');
                }

                await DownloadAsync(response.HttpResponseMessage, outputStream, progress, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public HttpRequestMessage SetupUploadRequest(Stream inputStream, HttpRequestMessage httpRequest, long offset, IProgress<TransferProgress> progress = null, CancellationToken cancellationToken = default)
        {
            // The stream must be seekable; starting at offset means a resumed upload sends only
            // the rest.
            inputStream.Seek(offset, SeekOrigin.Begin);
            httpRequest.Content = new StreamContent(inputStream);
            // Uploads can run long, so the timeout handler is told to skip this request.
            httpRequest.SetProperty(TimeoutHandler.DisableTimeoutPropertyKey, true);
            if (progress != null)
            {
                // Counts the bytes sent before offset as well. For a 5000-byte stream at offset
                // 1000, the content holds 4000 bytes, so 500 sent reports 1500 of 5000.
                httpRequest.SetProperty<Action<HttpProgressEventArgs>>(UploadProgressPropertyKey, e => progress.Report(new TransferProgress(offset + e.BytesTransferred, offset + e.TotalBytes)));
            }

            return httpRequest;
        }

        /// <summary>
        /// Forgets the cookies the server set.
        /// </summary>
        protected void ClearCookies()
        {
            // Affects the next requests of the current client and of any later one, because they
            // all share this store.
            _cookieStore.Clear();
        }

        /// <summary>
        /// Forgets the last authorization sent.
        /// </summary>
        protected void ClearAuthorization()
        {
            // Stays null until a request carrying an Authorization header is sent.
            Authorization = null;
        }
    }
}
