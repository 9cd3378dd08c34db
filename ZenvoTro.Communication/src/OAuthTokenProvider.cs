/*
 * Runs the OAuth authorization-code flow against an auth server and turns token responses into
 * credentials. AuthorizeAsync shows the authorize page through a UI handler and checks the state
 * and code in the redirect. It then exchanges the code, while RenewTokenAsync sends a
 * refresh_token grant; both post form content through GetOrRenewTokenAsync, which builds a new
 * client with CreateClient for each call and maps the JSON token into OAuthCredentials.
 * RevokeTokenAsync sends a DELETE to the tokens endpoint and only logs failures. Responses with
 * status 400, 401 or 403 become OAuthException from the server's error body, and each logged
 * request and response is masked first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZenvoTro.Communication.CommunicationServices;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Communication.HttpHandlers.RequestLogging;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.UI;
using ZenvoTro.Util.Collections;
using ZenvoTro.Util.Text;
using ZenvoTro.Util.Unity;
using JetBrains.Annotations;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Fields are set once in the constructor; each flow builds its own request and HttpClient, so
    /// no per-flow state carries over between calls.
    /// </summary>
    public class OAuthTokenProvider : IOAuthTokenProvider
    {
        private readonly ILogger _logger;
        protected const string AuthRelativePath = "/auth/oauth/";
        private const string RedirectUrl = "com.raltezo.oauth://complete/";

        /// <summary>
        /// Masks secret values in logged text but keeps the name and separator:
        /// "refresh_token=abc&amp;x=1" becomes "refresh_token=***&amp;x=1", and "\"access_token\":
        /// \"xyz\"" becomes "\"access_token\": \"***\"". The masked value stops at a quote,
        /// ampersand, comma or whitespace.
        /// </summary>
        private static readonly Regex SecretValueRegex = new Regex(@"\b(access_token|refresh_token|id_token|code)(""?\s*[:=]\s*""?)[^""&,\s]+", RegexOptions.IgnoreCase);
        /// <summary>
        /// Keeps the header name and scheme and masks the credential, so "Authorization: Basic abc"
        /// becomes "Authorization: Basic ***".
        /// </summary>
        private static readonly Regex AuthorizationHeaderRegex = new Regex(@"(Authorization:\s*\w+\s+)\S+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Both lazies are resolved on their first Value access, which happens in CreateClient,
        /// GetTokenUri or RevokeTokenAsync, not at construction.
        /// </summary>
        private readonly Lazy<IServerConnectivityDetectionService> _serverConnectivityDetectionService;
        private readonly Lazy<IConnectionInfo> _connectionInfo;
        private readonly ITimeService _timeService;
        private readonly IQueryStringParser _queryStringParser;
        private readonly IGuidProvider _guidProvider;
        private readonly IHttpHandlerFactory _httpHandlerFactory;
        private readonly IApiContextResolver _apiContextResolver;
        /// <summary>
        /// When present, these handlers change the client pipeline built in CreateClient.
        /// </summary>
        private readonly OptionalDependency<RequestLoggingHandler> _optionalRequestLoggingHandler;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly OptionalDependency<TestHttpHandler> _optionalTestHandler;

        public OAuthTokenProvider(Lazy<IConnectionInfo> connectionInfo,
                                  Lazy<IServerConnectivityDetectionService> serverConnectivityDetectionService,
                                  ITimeService timeService,
                                  IQueryStringParser queryStringParser,
                                  IGuidProvider guidProvider,
                                  ILoggerFactory loggerFactory,
                                  IHttpHandlerFactory httpHandlerFactory,
                                  IApiContextResolver apiContextResolver,
                                  IAppInfoProvider appInfoProvider,
                                  OptionalDependency<RequestLoggingHandler> optionalRequestLoggingHandler,
                                  OptionalDependency<TestHttpHandler> optionalTestHandler)
        {
            _connectionInfo = connectionInfo;
            _serverConnectivityDetectionService = serverConnectivityDetectionService;
            _timeService = timeService;
            _queryStringParser = queryStringParser;
            _guidProvider = guidProvider;
            _httpHandlerFactory = httpHandlerFactory;
            _apiContextResolver = apiContextResolver;
            _optionalRequestLoggingHandler = optionalRequestLoggingHandler;
            _optionalTestHandler = optionalTestHandler;
            _logger = loggerFactory.CreateLogger<OAuthTokenProvider>();

            _appInfoProvider = appInfoProvider;
        }

        public async Task<OAuthCredentials> AuthorizeAsync(IOAuthUIHandler uIHandler,
                                                           string serverUrl,
                                                           string workspace,
                                                           System.Threading.CancellationToken cancellationToken)
        {
            _logger.Debug().WithMessage("Starting OAuth authorization flow").Log();
            // The authorize path below is root-relative, so only the scheme, host and port of
            // serverUrl take effect.
            var baseUri = new Uri(serverUrl.EnsureEndsWith("/"));
            // A new GUID for each flow is the state value: it goes out with the authorize request,
            // is compared with the redirect, and is sent again with the code exchange.
            var state = _guidProvider.CreateGuid().ToString();
            var authorizationUri = new Uri(baseUri, $"/auth/oauth/authorize?workspace={Uri.EscapeDataString(workspace)}&client_id={_appInfoProvider.ClientId}&redirect_uri={Uri.EscapeDataString(RedirectUrl)}&response_type=code&state={state}&locale={GetLocale()}&hideToolbar=true");
            
            _logger.Debug().WithMessage("Displaying authorization UI").Log();
            // A null result means the UI never reached the redirect URL, which ends in the final
            // throw below.
            var redirectUri = await uIHandler.WaitForRedirectAsync(authorizationUri, new Uri(RedirectUrl), cancellationToken);

            if (redirectUri != null)
            {
                _logger.Debug().WithMessage("Successfully redirected to redirection URL").Log();

                var queryStringParameters = _queryStringParser.Parse(redirectUri.Query);
                // Only the first value of a repeated state parameter is compared.
                var receivedState = queryStringParameters["state"].FirstOrDefault();

                if (receivedState == state)
                {
                    _logger.Debug().WithMessage("State from redirection URL matches state from authorization request").Log();

                    var authorizationCode = queryStringParameters["code"].FirstOrDefault();

                    // Both null and empty codes count as missing.
                    if (!string.IsNullOrEmpty(authorizationCode))
                    {
                        _logger.Debug().WithMessage("Authorization code is present in redirection URL").Log();
                        _logger.Debug().WithMessage("Obtaining an access token from authorization code...").Log();
                        // Passes serverUrl so the token endpoint is on the same host as the
                        // authorize page, not on connection info's base URI; the resulting
                        // credentials carry no display name.
                        var tokenInfo = await GetTokenAsync(serverUrl, authorizationCode, RedirectUrl, state, cancellationToken);
                        _logger.Debug().WithMessage("Successfully completed OAuth authorization flow").Log();

                        return tokenInfo;
                    }

                    _logger.Error().WithMessage($"No authorization code in redirection URL ({redirectUri})").Log();
                    throw new OAuthAuthorizationException("No authorization code in redirection URL");
                }

                _logger.Error().WithMessage($"Invalid state in redirection URL (expected {state}, got {receivedState} in {redirectUri})").Log();
                throw new OAuthAuthorizationException("Invalid state in redirection URL");
            }

            _logger.Error().WithMessage("Not redirected to redirection URL").Log();
            throw new OAuthAuthorizationException("Not redirected to redirection URL");
        }

        /// <summary>
        /// Uses the stored connection's base URI for the token endpoint and copies the display name
        /// from the current credentials, because the token response supplies none.
        /// </summary>
        public async Task<OAuthCredentials> RenewTokenAsync(OAuthCredentials currentCredentials, System.Threading.CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, GetTokenUri(null))
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "refresh_token",
                    ["refresh_token"] = currentCredentials.RefreshToken
                })
            };

            return await GetOrRenewTokenAsync(request, currentCredentials.DisplayName, cancellationToken);
        }

        public async Task RevokeTokenAsync(OAuthCredentials currentCredentials, System.Threading.CancellationToken cancellationToken)
        {
            var baseUri = _connectionInfo.Value.BaseUri;
            var apiContext = _apiContextResolver.ResolveApiContext(AsgardExtraApiContexts.AuthApiContextName);
            // The context string is joined directly to "tokens", so any separator must already be
            // part of the context.
            var uri = new Uri(baseUri, $"{apiContext}tokens");

            var request = new HttpRequestMessage(HttpMethod.Delete, uri);
            OAuthAuthenticationProvider.SetRequestAuthorizationHeader(request, currentCredentials);

            try
            {
                using (var client = CreateClient())
                {
                    _logger.Debug().Unsafe().WithMessage($"Auth server request: {await HttpMessageToStringAsync(request, request.Content)}").Log();
                    
                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        _logger.Debug().Unsafe().WithMessage($"Auth server response: {await HttpMessageToStringAsync(response, response.Content)}").Log();

                        // Only 204 No Content counts as success; any other status, including 200,
                        // takes the error path and ends up in the warning log below.
                        var noFailure = response.StatusCode == System.Net.HttpStatusCode.NoContent;

                        if (!noFailure)
                        {
                            var exception = await TryGetOAuthExceptionAsync(response, cancellationToken);

                            // The fallback is used for statuses other than 400, 401 and 403, for
                            // which TryGetOAuthExceptionAsync returns null.
                            throw exception ?? response.GetException();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // when revoking a token, do not throw exceptions
                _logger.Warning().Unsafe().WithMessage($"Failed to revoke token: {e.Message}").Log();
            }
        }

        /// <summary>
        /// Returns an exception for 400, 401 and 403 even when the body can't be parsed; for
        /// example, an error DTO with Error "invalid_grant" and no description gives "invalid_grant
        /// - (no error description)". Other statuses give null, so each caller picks its own
        /// exception.
        /// </summary>
        private async Task<OAuthException> TryGetOAuthExceptionAsync(HttpResponseMessage response, System.Threading.CancellationToken cancellationToken)
        {
            if (response.StatusCode.In(System.Net.HttpStatusCode.BadRequest, System.Net.HttpStatusCode.Unauthorized, System.Net.HttpStatusCode.Forbidden))
            {
                var errorDto = await TryReadErrorDTOAsync(response, cancellationToken);
                return new OAuthException($"{errorDto?.Error ?? "(no error code)"} - {errorDto?.ErrorDescription ?? "(no error description)"}", response.GetException());
            }

            return null;
        }

        private async Task<OAuthCredentials> GetTokenAsync(string serverUrl, string authorizationCode, string redirectUrl, string state, System.Threading.CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, GetTokenUri(serverUrl))
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code",
                    ["code"] = authorizationCode,
                    ["state"] = state,
                    ["redirect_uri"] = redirectUrl
                })
            };

            return await GetOrRenewTokenAsync(request, null, cancellationToken);
        }

        private Uri GetTokenUri(string serverUrl)
        {
            // A null or empty serverUrl falls back to the connection's base URI; otherwise the
            // trailing slash is ensured before the root-relative auth path is joined.
            var authorizationServerUri = string.IsNullOrEmpty(serverUrl) ? _connectionInfo.Value.BaseUri : new Uri(serverUrl.EnsureEndsWith("/"));
            return new Uri(new Uri(authorizationServerUri, AuthRelativePath), "token");
        }

        private HttpClient CreateClient()
        {
            var connectionInfo = _connectionInfo.Value;
            // Redirects are not followed, so a redirect response reaches the callers as a
            // non-success status and is raised as an error.
            var httpClientHandler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
            };

            var connectionInfoProxy = connectionInfo.Proxy;
            if (connectionInfoProxy != null)
            {
                httpClientHandler.Proxy = connectionInfoProxy;
                httpClientHandler.UseProxy = true;
            }
            HttpMessageHandler handler = httpClientHandler;

            if (_optionalRequestLoggingHandler.HasValue)
                handler = handler.DecorateWith(_optionalRequestLoggingHandler.GetDependencyOrDefault());

            // decorate the proxy authentication handler using the retry handler, to be able to handle proxy 401 errors
            handler = handler.DecorateWith(_httpHandlerFactory.CreateRetryHandler(_serverConnectivityDetectionService.Value))
                             .DecorateWith(_httpHandlerFactory.CreateProxyAuthenticationHandler(false));

            // With a test handler present, the pipeline is rebuilt from the plain
            // HttpClientHandler with only the test handler, so the logging, retry and proxy
            // authentication handlers above are not part of it.
            if (_optionalTestHandler.HasValue)
                handler = httpClientHandler.DecorateWith(_optionalTestHandler.GetDependencyOrDefault());

            var client = new HttpClient(handler);
            // Every request from this client gets the user agent, device id and the Basic
            // Authorization value from the app info provider as default headers.
            client.DefaultRequestHeaders.UserAgent.ParseAdd(connectionInfo.UserAgent);
            client.DefaultRequestHeaders.Add(RestHeaders.DeviceId, connectionInfo.DeviceId);

            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", _appInfoProvider.GetAuthorizationHeader());

            return client;
        }

        private static string GetLocale()
        {
            // Turns "en-US" into "en_US"; the invariant culture has an empty name and yields an
            // empty locale.
            return CultureInfo.CurrentUICulture.Name.Replace('-', '_');
        }

        /// <summary>
        /// Shared by the code exchange and the refresh. It sends the prepared request on a new
        /// client, raises an error for any non-success status, and reads the token DTO on success.
        /// The expiry is measured from the local clock when the response arrives, so ExpiresIn 3600
        /// gives an expiration one hour after UtcNow.
        /// </summary>
        protected async Task<OAuthCredentials> GetOrRenewTokenAsync(HttpRequestMessage request, string displayName, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                using (var client = CreateClient())
                {
                    _logger.Debug().Unsafe().WithMessage($"Auth server request: {await HttpMessageToStringAsync(request, request.Content)}").Log();

                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        _logger.Debug().Unsafe().WithMessage($"Auth server response: {await HttpMessageToStringAsync(response, response.Content)}").Log();

                        if (!response.IsSuccessStatusCode)
                        {
                            var exception = await TryGetOAuthExceptionAsync(response, cancellationToken);

                            if (exception != null)
                                throw exception;

                            // Reached only for non-success statuses other than 400, 401 and 403,
                            // where it throws HttpRequestException.
                            response.EnsureSuccessStatusCode();
                        }

                        var tokenIno = await response.Content.ReadAsAsync<OAuthTokenDTO>(cancellationToken);
                        var expirationDate = _timeService.UtcNow.AddSeconds(tokenIno.ExpiresIn);
                        return new OAuthCredentials(tokenIno.AccessToken, tokenIno.RefreshToken, expirationDate, displayName);

                    }
                }
            }
            catch (Exception e)
            {
                // Logs and rethrows unchanged, so OAuthException, HTTP and cancellation errors all
                // reach the caller.
                _logger.Error().Unsafe().WithMessage($"Failed to get token: {e.Message}").Log();
                throw;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the error body isn't a readable error DTO, so the
        /// caller can still build a message from placeholders.
        /// </summary>
        private async Task<OAuthErrorDTO> TryReadErrorDTOAsync(HttpResponseMessage response, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                return await response.Content.ReadAsAsync<OAuthErrorDTO>(cancellationToken);
            }
            catch (Exception e)
            {
                _logger.Error().Unsafe().WithMessage($"Failed to deserialize error from auth server: {e.Message}").Log();
                return null;
            }
        }

        /// <summary>
        /// ToString of the request or response object gives the status line and headers.
        /// ReadAsStringAsync buffers the content, so the later deserialization of a response can
        /// still read the body.
        /// </summary>
        private async Task<string> HttpMessageToStringAsync(object message, [CanBeNull] HttpContent content)
        {
            var sb = new StringBuilder();
            sb.Append(message);
            if (content != null)
            {
                var body = await ReadBodyAsync(content);
                sb.AppendLine();
                sb.AppendLine("Body: " + body);
            }
            // Both masks run over the combined headers and body text before anything is returned
            // for logging.
            var text = SecretValueRegex.Replace(sb.ToString(), "$1$2***");
            return AuthorizationHeaderRegex.Replace(text, "$1***");
        }

        private async Task<string> ReadBodyAsync(HttpContent content)
        {
            try
            {
                return await content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                // A body that can't be read becomes text in the log instead of failing the
                // request.
                return "(Can't read body: " + e.Message + ")";
            }
        }
    }
}
