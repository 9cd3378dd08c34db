using System.Collections.Generic;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Provides the keys the JWT tokens may be signed with.
    /// </summary>
    public interface IJwtSigningKeyProvider
    {
        /// <summary>
        /// Loads the keys.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets the keys loaded by <see cref="Initialize"/>.
        /// </summary>
        IReadOnlyCollection<JwtSigningKey> GetValidJwtKeys();
    }
}
