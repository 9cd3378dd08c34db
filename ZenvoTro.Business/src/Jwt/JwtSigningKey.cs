/*
 * Holds what is needed to check one signing key: the id matched against a token's kid header, the
 * JWS algorithm, and the key itself. JwtKeyWrapper only accepts an ECDsa or a CngKey and stores it
 * as object, so it can be handed straight to JWT.Decode.
 */
using System.Security.Cryptography;
using ZenvoTro.Core.Business;
using Jose;

namespace ZenvoTro.Business.Jwt
{
    public class JwtSigningKey
    {
        public string KeyId { get; }

        public JwtKeyWrapper KeyWrapper { get; }

        public JwsAlgorithm Algorithm { get; }

        public JwtSigningKey(string keyId, JwsAlgorithm algorithm, JwtKeyWrapper keyWrapper)
        {
            KeyId = keyId;
            Algorithm = algorithm;
            KeyWrapper = keyWrapper;
        }
    }

    public class JwtKeyWrapper
    {
        public object Key { get; }

        public JwtKeyWrapper(ECDsa key)
        {
            Key = key;
        }

        public JwtKeyWrapper(CngKey key)
        {
            Key = key;
        }
    }
}
