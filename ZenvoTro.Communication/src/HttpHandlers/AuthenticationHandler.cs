/*
 * Adds credentials to outgoing requests and answers 401 challenges on their behalf. It sits in the
 * HttpClient handler chain as a DelegatingHandler. Before the first send, the provider adds
 * credentials if it says it can. After a 401, the handler picks the first WWW-Authenticate
 * challenge whose scheme matches the provider's. It then lets the provider authenticate and resend
 * through the inner handler. A retry that no longer returns 401 replaces the original response,
 * which is disposed. A retry that still returns 401 is disposed, and the original 401 goes back to
 * the caller.
 */
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Communication.HttpHandlers
{
    public class AuthenticationHandler : DelegatingHandler
    {
        public const string CredentialsContainerPropertyKey = "ZenvoTro.Communication.HttpHandlers.AuthenticationHandler.CredentialsContainer";

        private readonly IOAuthAuthenticationProvider _provider;
        private readonly ILogger _logger;

        public AuthenticationHandler(IOAuthAuthenticationProvider provider, ILoggerFactory loggerFactory)
        {
            _provider = provider;
            _logger = loggerFactory.CreateLogger<AuthenticationHandler>();
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Credentials are added before the first send; when the provider declines, the request
            // goes out unchanged and may draw the 401 handled below.
            if (_provider.CanAuthenticate(request))
                _provider.AuthenticateRequest(request);

            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            try
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    _logger
                    .Debug()
                    .WithMessage($"Received response 401 ({response.Headers.WwwAuthenticate}); trying to find a challenge that can be handled by '{_provider}'")
                    .Log();

                    // Schemes are compared with ==, an exact case-sensitive match, and the first
                    // match wins. For example, with challenges Basic and Bearer and a provider
                    // scheme of Bearer, the Bearer challenge is passed on.
                    var header = response.Headers.WwwAuthenticate.FirstOrDefault(x => x.Scheme == _provider.Scheme);
                    if (header == null)
                    {
                        _logger
                        .Debug()
                        .WithMessage($"'{_provider}' cannot handle any challenge ({string.Join(",", response.Headers.WwwAuthenticate)}). Cannot authenticate the request")
                        .Log();
                    }
                    else if (_provider.CanAuthenticate(request))
                    {
                        _logger
                        .Debug()
                        .WithMessage($"'{_provider}' can authenticate the request, trying")
                        .Log();

                        // Passing base.SendAsync makes the resend go only through the inner
                        // handlers, not back through this one, so a second 401 cannot start
                        // another retry.
                        HttpResponseMessage retryResponse = await _provider.AuthenticateAndRetryAsync(request, header, base.SendAsync, cancellationToken);
                        if (retryResponse.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                        {
                            _logger
                            .Debug()
                            .WithMessage($"'{_provider}' successfully authenticated the request")
                            .Log();

                            // The original 401 will not be returned, so it is released here; the
                            // caller now owns retryResponse.
                            response.TryDispose();
                            return retryResponse;
                        }
                        else
                        {
                            _logger
                            .Debug()
                            .WithMessage($"'{_provider}' failed to authenticate the request")
                            .Log();

                            // The failed retry is dropped, and the original 401 falls through to
                            // be returned.
                            retryResponse.TryDispose();
                        }
                    }
                    else
                    {
                        _logger
                        .Debug()
                        .WithMessage($"'{_provider}' cannot authenticate the request")
                        .Log();
                    }

                    _logger
                    .Debug()
                    .WithMessage("AuthenticationHandler was unable to authenticate the request")
                    .Log();
                }
            }
            catch
            {
                // If logging or the retry throws, the caller never receives this response, so it
                // is disposed before rethrowing.
                response.TryDispose();
                throw;
            }

            return response;
        }
    }
}
