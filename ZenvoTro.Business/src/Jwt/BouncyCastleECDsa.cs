/*
 * Wraps an EC public key read from PEM with BouncyCastle behind the .NET ECDsa base class, so
 * callers that expect an ECDsa can verify signatures with it. The constructor must get a PEM
 * public key, otherwise it throws InvalidKeyTypeException. VerifyHash splits the raw signature
 * into r and s, DER-encodes them with GetDERSignature, and checks them against the
 * already-computed hash. Signing is not supported: SignHash throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace ZenvoTro.Business.Jwt
{
    internal sealed class BouncyCastleECDsa : ECDsa
    {
        /// <summary>
        /// Accepted key sizes are 256 and 384 (step 128), plus 521 on its own.
        /// </summary>
        private static readonly KeySizes[] DefaultLegalKeySizesValues = new[] { new KeySizes(256, 384, 128), new KeySizes(521, 521, 0) };

        private readonly ECPublicKeyParameters _pubKey;

        [SuppressMessage("Design", "CC0036:Add a NotImplementedException if a method throws exception", Justification = "This wrapper is not designed to be called directly, but only by the JWT library")]
        public BouncyCastleECDsa(string pem)
        {
            // Assigned before KeySize below, because ECDsa rejects a KeySize outside the legal
            // sizes.
            LegalKeySizesValue = DefaultLegalKeySizesValues;

            if (new PemReader(new StringReader(pem)).ReadObject() is ECPublicKeyParameters pub)
            {
                _pubKey = pub;
            }
            else
            {
                throw new InvalidKeyTypeException("this key is not an ecdsa key : " + pem);
            }

            // The curve's field size gives the key size, e.g. 256 for a 256-bit curve, which is
            // among the legal sizes above.
            KeySize = _pubKey.Parameters.Curve.FieldSize;
        }

        /// <inheritdoc/>
        [SuppressMessage("Design", "CC0036:Add a NotImplementedException if a method throws exception", Justification = "This wrapper is not designed to be called directly, but only by the JWT library")]
        public override byte[] SignHash(byte[] hash)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public override bool VerifyHash(byte[] hash, byte[] signature)
        {
            if (hash is null)
            {
                throw new ArgumentNullException(nameof(hash));
            }

            if (signature is null)
            {
                throw new ArgumentNullException(nameof(signature));
            }

            // NONEwithECDSA signs over the given bytes as they are, so the input is not hashed a
            // second time.
            var verifier = SignerUtilities.GetSigner("NONEwithECDSA");
            verifier.Init(false, _pubKey);
            verifier.BlockUpdate(hash, 0, hash.Length);

            // The verifier expects a DER sequence, while the incoming signature is the raw r then
            // s form.
            return verifier.VerifySignature(GetDERSignature(signature));
        }

        /// <inheritdoc/>
        [SuppressMessage("Design", "CC0036:Add a NotImplementedException if a method throws exception", Justification = "This wrapper is not designed to be called directly, but only by the JWT library")]
        protected override byte[] HashData(byte[] data, int offset, int count, HashAlgorithmName hashAlgorithmName)
        {
            using (HashAlgorithm hashAlgorithm = HashAlgorithm.Create(hashAlgorithmName.Name))
            {
                // HashAlgorithm.Create returns null for an unknown name, and in that case this
                // returns null instead of throwing.
                return hashAlgorithm?.ComputeHash(data, offset, count);
            }
        }

        /// <summary>
        /// Treats the signature as two halves of equal length. For example, 64 bytes become a
        /// 32-byte r and a 32-byte s, each read as an unsigned big-endian integer and written as a
        /// DER SEQUENCE of two INTEGERs.
        /// </summary>
        private byte[] GetDERSignature(byte[] signature)
        {
            var r = new byte[signature.Length / 2];
            var s = new byte[signature.Length / 2];
            Array.Copy(signature, 0, r, 0, signature.Length / 2);
            Array.Copy(signature, signature.Length / 2, s, 0, signature.Length / 2);

            using (var stream = new MemoryStream())
            using (var derStream = new DerOutputStream(stream))
            {
                var asn1 = new Asn1EncodableVector
                {
                    new DerInteger(new Org.BouncyCastle.Math.BigInteger(1, r)),
                    new DerInteger(new Org.BouncyCastle.Math.BigInteger(1, s))
                };

                derStream.WriteObject(new DerSequence(asn1));
                return stream.ToArray();
            }
        }
    }
}
