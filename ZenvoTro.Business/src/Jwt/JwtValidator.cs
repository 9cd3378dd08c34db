/*
 * Validates JWTs in a fixed order. It reads the kid header before any verification, picks the key
 * with that id from the caller's set, and checks the signature with JWT.Decode. Only then does it
 * check the exp claim against the injected time service. The payload is deserialized with a
 * serializer that uses DTOContractResolver. GetTokenPayloadWithoutValidation skips every check and
 * only parses the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvoTro.Core;
using Jose;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Validates JWT tokens trying all given keys with "kid" value until one works.
    /// </summary>
    public class JwtValidator : IJwtValidator
    {
        private readonly ITimeService _timeService;
        private readonly JsonSerializer _serializer;

        /// <summary>
        /// Builds a new <see cref="JwtValidator"/>.
        /// </summary>
        public JwtValidator(ITimeService timeService)
        {
            _timeService = timeService;
            _serializer = new JsonSerializer { ContractResolver = new DTOContractResolver() };
        }

        /// <inheritdoc/>
        public TDTO GetValidatedTokenData<TDTO>(string jwtToken, IReadOnlyCollection<JwtSigningKey> validKeys, bool isExpirationClaimMandatory = true)
            where TDTO : class
        {
            if (jwtToken is null)
            {
                throw new ArgumentNullException(nameof(jwtToken));
            }

            if (validKeys is null)
            {
                throw new ArgumentNullException(nameof(validKeys));
            }

            // A kid that is missing or is not a string both end here, before any key lookup.
            if (!JWT.Headers(jwtToken).TryGetValue("kid", out var kidObj) || !((kidObj as string) is { } jwtKeyId))
            {
                throw new TokenValidationException($"The token is missing the key id header (kid). This header is required to check the signature against our valid keys set.");
            }

            // SingleOrDefault throws InvalidOperationException if two keys share the same id; if
            // no key matches, the result is null.
            var key = validKeys.SingleOrDefault(x => x.KeyId == jwtKeyId);

            // A null timestamp passes without a check; otherwise a failed comparison throws
            // TokenExpiredException, the subclass callers can tell apart from other validation
            // failures.
            void EnsureTimestampIsValid(long? timestamp, Func<DateTimeOffset, bool> validationCheck)
            {
                if (timestamp != null)
                {
                    var protectedTimestamp = FromUnixTimeSeconds(timestamp.Value);
                    if (!validationCheck(protectedTimestamp))
                    {
                        throw new TokenExpiredException();
                    }
                }
            }

            if (key == null)
            {
                throw new TokenValidationException($"The key used to sign the token ({jwtKeyId}) is not among the provided valid keys.");
            }

            string payload;
            try
            {
                // A signature that does not match raises IntegrityException, which is turned into
                // TokenValidationException below.
                payload = JWT.Decode(jwtToken, key.KeyWrapper.Key, key.Algorithm);
            }
            catch (IntegrityException ex)
            {
                throw new TokenValidationException($"The token signature validation with the provided valid key failed.", ex);
            }

            var jwt = JObject.Parse(payload);
            // exp is read as Unix seconds; it stays null when the claim is absent.
            var expirationDate = jwt["exp"]?.Value<long>();
            var now = _timeService.UtcNow;

            // When exp is optional and absent, no expiry check runs at all.
            if (isExpirationClaimMandatory && expirationDate == null)
            {
                throw new TokenValidationException("The token does not have an expiration date, but it is required.");
            }

            // The comparison is strict, so a token whose exp equals the current instant is already
            // treated as expired.
            EnsureTimestampIsValid(expirationDate, expirationTime => expirationTime > now);

            return jwt.ToObject<TDTO>(_serializer);
        }

        /// <inheritdoc/>
        public TDTO GetTokenPayloadWithoutValidation<TDTO>(string jwtToken) where TDTO : class
        {
            if (jwtToken is null)
            {
                throw new ArgumentNullException(nameof(jwtToken));
            }

            // This call exists only to access the JWT token payload which is required to obtain the key information for a local validation
            var payload = JWT.Payload(jwtToken);

            // No kid, signature or expiry check is done on this path.
            var jwt = JObject.Parse(payload);
            return jwt.ToObject<TDTO>(_serializer);
        }

        private static DateTimeOffset FromUnixTimeSeconds(long seconds)
        {
            // Unix epoch in UTC; for example, 90 seconds gives 00:01:30 past it.
            var epoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
            return epoch.AddSeconds(seconds).ToUniversalTime();
        }
    }
}
