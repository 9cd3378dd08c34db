using Org.BouncyCastle.X509;

namespace ZenvoTro.Core.Security
{
    /// <summary>
    /// Checks the code signature of files.
    /// </summary>
    public interface ISignatureService
    {
        /// <summary>
        /// Verifies the signature embedded in a file.
        /// </summary>
        SignatureVerificationResult VerifyEmbeddedSignature(string filePath);

        /// <summary>
        /// Computes the HPKP fingerprint of the certificate's public key: base64 SHA-256 of its Subject Public Key Info.
        /// </summary>
        string ComputeHPKPFingerprint(X509Certificate certificate);

        /// <summary>
        /// Gets the certificate a file is signed with.
        /// </summary>
        X509Certificate CreateFromSignedFile(string filePath);
    }
}
