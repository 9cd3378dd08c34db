// Stand-in for the signing server (see Program.cs): issues the signature codes that SelbeVia's first
// wizard step reads, as ES256 JWTs with a "kid" header and the claims applicationCode, folderId
// (optional) and exp. At start it writes its public key as <keys folder>/<key id>.pem, where the
// application reads its trusted keys.
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SigningServer
{
    /// <summary>
    /// Holds the server's ES256 key and signs signature codes with it.
    /// </summary>
    public class SignatureCodeIssuer
    {
        private readonly ECDsa _key = ECDsa.Create(ECCurve.NamedCurves.nistP256);

        public SignatureCodeIssuer(string keysPath)
        {
            KeyId = "signing-server-" + Convert.ToHexString(SHA256.HashData(_key.ExportSubjectPublicKeyInfo()), 0, 8).ToLowerInvariant();
            KeyFilePath = Path.Combine(keysPath, KeyId + ".pem");
            Directory.CreateDirectory(keysPath);
            File.WriteAllText(KeyFilePath, _key.ExportSubjectPublicKeyInfoPem());
        }

        /// <summary>
        /// The key id: the "kid" header of the codes and the name of the public key file without ".pem".
        /// </summary>
        public string KeyId { get; }

        public string KeyFilePath { get; }

        /// <summary>
        /// Issues a code for an application and an optional folder, valid for the given time (negative: already expired).
        /// </summary>
        public string Issue(string applicationCode, string folderId, TimeSpan validity)
        {
            var header = new Dictionary<string, object> { ["alg"] = "ES256", ["typ"] = "JWT", ["kid"] = KeyId };
            var claims = new Dictionary<string, object> { ["applicationCode"] = applicationCode, ["exp"] = DateTimeOffset.UtcNow.Add(validity).ToUnixTimeSeconds() };
            if (folderId != null)
            {
                claims["folderId"] = folderId;
            }
            var signingInput = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(header)) + "." + Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(claims));
            var signature = _key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256);
            return signingInput + "." + Base64Url.EncodeToString(signature);
        }
    }
}
