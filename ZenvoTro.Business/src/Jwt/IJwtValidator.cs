using System.Collections.Generic;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Reads the payload of JWT tokens.
    /// </summary>
    public interface IJwtValidator
    {
        /// <summary>
        /// Checks the token signature with the valid key its "kid" header names, and its expiration, then reads its payload.
        /// </summary>
        /// <exception cref="TokenValidationException">The token is not valid.</exception>
        TDTO GetValidatedTokenData<TDTO>(string jwtToken, IReadOnlyCollection<JwtSigningKey> validKeys, bool isExpirationClaimMandatory = true)
            where TDTO : class;

        /// <summary>
        /// Reads the payload of the token without checking it.
        /// </summary>
        TDTO GetTokenPayloadWithoutValidation<TDTO>(string jwtToken) where TDTO : class;
    }
}
