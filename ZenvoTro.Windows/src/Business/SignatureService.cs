/*
 * Checks Authenticode signatures and works with certificates as BouncyCastle types. Verification
 * is passed to WinTrustWrapper. A signer certificate is read with the .NET API and converted. The
 * pin fingerprint is computed from the certificate's public key.
 */
using System;
using System.Security.Cryptography;
using ZenvoTro.Core.Security;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SecurityDotNetUtilities = Org.BouncyCastle.Security.DotNetUtilities;
using SystemX509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace ZenvoTro.Windows.Business
{
    public class SignatureService : ISignatureService
    {
        public SignatureVerificationResult VerifyEmbeddedSignature(string filePath)
        {
            return WinTrustWrapper.VerifyEmbeddedSignature(filePath);
        }

        public string ComputeHPKPFingerprint(X509Certificate certificate)
        {
            // The fingerprint is the Base64 of a SHA-256 hash over the DER-encoded
            // SubjectPublicKeyInfo, so it depends only on the public key and not on the rest of
            // the certificate.
            SubjectPublicKeyInfo publicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(certificate.GetPublicKey());
            using (SHA256 sha256 = SHA256.Create())
            {
                return Convert.ToBase64String(sha256.ComputeHash(publicKeyInfo.GetDerEncoded()));
            }
        }

        public X509Certificate CreateFromSignedFile(string filePath)
        {
            // The .NET certificate is disposed once converted; the returned BouncyCastle
            // certificate is what callers keep.
            using (SystemX509Certificate cert = SystemX509Certificate.CreateFromSignedFile(filePath))
            {
                return SecurityDotNetUtilities.FromX509Certificate(cert);
            }
        }
    }
}
