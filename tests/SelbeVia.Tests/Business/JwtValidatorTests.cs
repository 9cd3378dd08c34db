/*
 * Tests JwtValidator against tokens built by hand. A fresh P-256 key signs them, and only its
 * public half is given to the validator under the kid "server-key", exported as PEM and parsed by
 * JwtSigningKeyProviderBase.ParseEcdsaKey. A token is accepted only when its kid names a known
 * key, the signature matches that key and its exp lies ahead.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using JwsAlgorithm = Jose.JwsAlgorithm;
using Xunit;
using ZenvoTro.Business.Jwt;
using ZenvoTro.Core;

namespace SelbeVia.Tests.Business
{
    public class JwtValidatorTests
    {
        private readonly ECDsa _serverKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        private readonly JwtValidator _validator = new JwtValidator(new SystemTimeService());
        private readonly IReadOnlyCollection<JwtSigningKey> _validKeys;

        public JwtValidatorTests()
        {
            var pem = _serverKey.ExportSubjectPublicKeyInfoPem();
            _validKeys = new[] { new JwtSigningKey("server-key", JwsAlgorithm.ES256, new JwtKeyWrapper(JwtSigningKeyProviderBase.ParseEcdsaKey(pem))) };
        }

        [Fact]
        public void AcceptsTokenSignedWithTheKeyItsKidNames()
        {
            // The claims use camelCase names such as "applicationCode" and are expected to fill
            // the PascalCase properties of CodeDTO.
            var token = Issue(_serverKey, "server-key", TimeSpan.FromMinutes(5));

            var code = _validator.GetValidatedTokenData<CodeDTO>(token, _validKeys);

            Assert.Equal("APP1", code.ApplicationCode);
            Assert.Equal("folder-7", code.FolderId);
        }

        /// <summary>
        /// ThrowsAny accepts TokenValidationException or a subclass, so TokenExpiredException must
        /// derive from it. IsType then checks the exact type, so neither an unknown kid nor a
        /// foreign signature may surface as the expired subclass. A validity of -5 minutes puts exp
        /// five minutes in the past.
        /// </summary>
        [Theory]
        [InlineData("unknown-key", false, 5, typeof(TokenValidationException))]
        [InlineData("server-key", true, 5, typeof(TokenValidationException))]
        [InlineData("server-key", false, -5, typeof(TokenExpiredException))]
        public void RejectsUnknownKidBadSignatureAndExpiredToken(string kid, bool signedByOtherKey, int validityMinutes, Type expected)
        {
            var key = signedByOtherKey ? ECDsa.Create(ECCurve.NamedCurves.nistP256) : _serverKey;
            var token = Issue(key, kid, TimeSpan.FromMinutes(validityMinutes));

            var exception = Assert.ThrowsAny<TokenValidationException>(() => _validator.GetValidatedTokenData<CodeDTO>(token, _validKeys));

            Assert.IsType(expected, exception);
        }

        /// <summary>
        /// Issues a signature code as the signing server does: ES256 over the signing input, with a "kid" header.
        /// </summary>
        private static string Issue(ECDsa key, string kid, TimeSpan validity)
        {
            var header = new Dictionary<string, object> { ["alg"] = "ES256", ["typ"] = "JWT", ["kid"] = kid };
            var claims = new Dictionary<string, object> { ["applicationCode"] = "APP1", ["folderId"] = "folder-7", ["exp"] = DateTimeOffset.UtcNow.Add(validity).ToUnixTimeSeconds() };
            var signingInput = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(header)) + "." + Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(claims));
            // ECDsa.SignData returns the fixed-length r||s form by default, which is the form JWS
            // ES256 uses, so the bytes are Base64Url-encoded as they are.
            return signingInput + "." + Base64Url.EncodeToString(key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256));
        }

        private class CodeDTO
        {
            public string ApplicationCode { get; set; }

            public string FolderId { get; set; }
        }
    }
}
