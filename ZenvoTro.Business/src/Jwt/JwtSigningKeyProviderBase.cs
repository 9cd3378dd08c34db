using System.Collections.Generic;
using System.Security.Cryptography;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Base class for implementing a <see cref="IJwtSigningKeyProvider"/>.
    /// It caches the keys to avoid loading them from the FS each time
    /// </summary>
    public abstract class JwtSigningKeyProviderBase : IJwtSigningKeyProvider
    {
        private IReadOnlyCollection<JwtSigningKey> _validKeys;

        /// <summary>
        /// Gets a collection of the valid JwtKeys loaded from file system
        /// Collection read and parsing of the files is only performed once, cached in memory afterwards.
        /// </summary>
        protected abstract IReadOnlyCollection<JwtSigningKey> InitializeValidKeys();

        /// <inheritdoc/>
        public void Initialize()
        {
            // Keys are loaded here only. Until this runs, GetValidJwtKeys returns null.
            _validKeys = InitializeValidKeys();
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<JwtSigningKey> GetValidJwtKeys()
        {
            return _validKeys;
        }

        /// <summary>
        /// Converts a Pem formatted string to an ECDsa public key.
        /// </summary>
        public static ECDsa ParseEcdsaKey(string pem)
        {
            // The PEM must contain an EC public key, otherwise InvalidKeyTypeException is thrown.
            // The resulting key can only verify.
            return new BouncyCastleECDsa(pem);
        }
    }
}
