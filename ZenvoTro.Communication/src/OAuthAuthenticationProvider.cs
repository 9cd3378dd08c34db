/*
 * Bearer-token authentication for outgoing requests. It reads the credentials container that
 * AuthenticationHandler stored in the request properties and writes its access token into the
 * Authorization header. After a 401 whose Bearer challenge carries error=invalid_token, it renews
 * the token once, saves it and resends the request. A sequence number on the shared container,
 * together with an async lock, lets concurrent requests that failed on the same token share a
 * single renewal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;
using ZenvoTro.Util.Collections;
using Nito.AsyncEx;

namespace ZenvoTro.Communication
{
    public class OAuthAuthenticationProvider : IOAuthAuthenticationProvider
    {
        public static string Scheme { get; } = "Bearer";
        /// <summary>
        /// The explicit interface member returns the same static value.
        /// </summary>
        string IOAuthAuthenticationProvider.Scheme => Scheme;
        private const string ChallengeErrorParameterKey = "error";

        public OAuthAuthenticationProvider(IOAuthTokenProvider tokenProvider, IOAuthCredentialsStore credentialStore, ILoggerFactory loggerFactory)
        {
            _tokenProvider = tokenProvider;
            _credentialStore = credentialStore;
            _logger = loggerFactory.CreateLogger<OAuthAuthenticationProvider>();
        }
        
        /// <summary>
        /// True only when the request property holds an OAuthCredentialsContainer with non-null
        /// credentials.
        /// </summary>
        public bool CanAuthenticate(HttpRequestMessage request)
        {
            return GetCredentialsFromRequest(request) != null;
        }
        
        /// <summary>
        /// Throws when no credentials are attached, and replaces any Authorization header already
        /// set.
        /// </summary>
        public void AuthenticateRequest(HttpRequestMessage request)
        {
            OAuthCredentials credentials = GetCredentialsFromRequest(request);
            if (credentials == null)
            {
                throw new InvalidOperationException("Cannot authenticate this request.");
            }

            SetRequestAuthorizationHeader(request, credentials);
        }
        
        /// <summary>
        /// The challenge argument is used only in the error message. The caller's sendAsync
        /// delegate is used both for the first attempt and for the single retry.
        /// </summary>
        public async Task<HttpResponseMessage> AuthenticateAndRetryAsync(HttpRequestMessage request, AuthenticationHeaderValue challenge, Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> sendAsync, CancellationToken cancellationToken)
        {
            OAuthCredentialsContainer credentialsContainer = GetCredentialsContainerFromRequest(request);
            
            if (credentialsContainer?.Credentials == null)
            {
                throw new InvalidOperationException($"Cannot authenticate this request for challenge '{challenge}'");
            }

            // Snapshot taken before sending; if another request renews the token meanwhile, the
            // container's number will no longer match it.
            int sequenceNumber = credentialsContainer.SequenceNumber;

            SetRequestAuthorizationHeader(request, credentialsContainer.Credentials);

            HttpResponseMessage response = await sendAsync(request, cancellationToken);
            // Any other status, including success, is returned unchanged.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Only retry with new OAuth token in case of authentication failure when using OAuth scheme
                AuthenticationHeaderValue challengeForOAuthScheme = response.Headers.WwwAuthenticate
                    .FirstOrDefault(c => c.Scheme.Equals(Scheme, StringComparison.OrdinalIgnoreCase));

                // A 401 without a Bearer challenge, or with a different error value, is returned
                // as is without renewing.
                if (challengeForOAuthScheme != null)
                {
                    // Only retry for invalid tokens, as specified in RFC 6750
                    if (ChallengeParameterParser.Parse(challengeForOAuthScheme.Parameter).GetValueOrDefault(ChallengeErrorParameterKey) == "invalid_token")
                    {
                        try
                        {
                            // Multiple requests can be issued at the same time; if the token expires, all request should fail,
                            // all would trigger a token renewal, and they should all retry afterwards.
                            // Use a lock to ensure that only on token renewal is done, and that requests wait for the new credentials.
                            if (credentialsContainer.SequenceNumber == sequenceNumber)
                            {
                                // Waiting for the lock honours cancellation. For example, requests
                                // A and B both snapshot 3; A takes the lock and renews, and once
                                // the number has changed, B skips renewal after getting the lock
                                // and reuses A's credentials.
                                using (await _renewLock.LockAsync(cancellationToken))
                                {
                                    // Recheck the sequence number because it could have been changed while waiting for the lock
                                    if (credentialsContainer.SequenceNumber == sequenceNumber)
                                    {
                                        _logger.Debug().WithMessage("OAuth token expired, trying to renew it...").Log();
                                        // The renewal starts from the container's current
                                        // credentials. The new ones are placed in the container
                                        // before they are saved, so waiting requests can pick them
                                        // up.
                                        OAuthCredentials credentials = await _tokenProvider.RenewTokenAsync(credentialsContainer.Credentials, cancellationToken).ConfigureAwait(false);
                                        credentialsContainer.SetCredentials(credentials);
                                        await _credentialStore.SaveCredentialsAsync(credentials).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        _logger.Debug().WithMessage("OAuth token expired, but it has already been renewed; using the new one.").Log();
                                    }
                                }
                            }
                            else
                            {
                                _logger.Debug().WithMessage("OAuth token expired, but it has already been renewed; using the new one.").Log();
                            }
                        }
                        catch (OAuthException ex)
                        {
                            _logger.Error().WithException(ex).WithMessage("Failed to renew OAuth token").Log();
                            // The original 401 is returned undisposed; exceptions other than
                            // OAuthException propagate.
                            return response;
                        }

                        // The first response is discarded only once a retry is certain.
                        response.TryDispose();

                        _logger.Debug().WithMessage("Successfully renewed OAuth token; retrying the request...").Log();
                        // The header is rebuilt from the container, which may now hold credentials
                        // renewed by another request.
                        SetRequestAuthorizationHeader(request, credentialsContainer.Credentials);
                        HttpResponseMessage retryResponse = await sendAsync(request, cancellationToken);

                        if (retryResponse.StatusCode != HttpStatusCode.Unauthorized)
                        {
                            _logger.Debug().WithMessage("Successfully authenticated with the renewed OAuth token").Log();
                        }
                        else
                        {
                            _logger.Error().WithMessage("Failed to authenticate with the renewed OAuth token").Log();
                        }

                        // No further retry happens; a second 401 goes back to the caller.
                        return retryResponse;
                    }
                }
            }
            
            return response;
        }

        /// <summary>
        /// Public and static, so the header can be set without a provider instance.
        /// </summary>
        public static void SetRequestAuthorizationHeader(HttpRequestMessage request, OAuthCredentials credentials)
        {
            var authenticationHeaderValue = new AuthenticationHeaderValue(Scheme, credentials.AccessToken);
            request.Headers.Authorization = authenticationHeaderValue;
        }

        private static OAuthCredentials GetCredentialsFromRequest(HttpRequestMessage request)
        {
            return GetCredentialsContainerFromRequest(request)?.Credentials;
        }
        
        private static OAuthCredentialsContainer GetCredentialsContainerFromRequest(HttpRequestMessage request)
        {
            if (request.Properties.TryGetValue(AuthenticationHandler.CredentialsContainerPropertyKey, out object credentials))
            {
                // The 'as' cast yields null when the property holds some other type, which callers
                // treat as no credentials.
                return credentials as OAuthCredentialsContainer;
            }
            return null;
        }

        private readonly IOAuthTokenProvider _tokenProvider;
        private readonly IOAuthCredentialsStore _credentialStore;
        private readonly ILogger _logger;

        /// <summary>
        /// One lock per provider instance serialises token renewals across concurrent requests.
        /// </summary>
        private readonly AsyncLock _renewLock = new AsyncLock();
    }
}
