namespace ZenvoTro.Core.Security
{
    /// <summary>
    /// Knows the public keys the application trusts to sign its updates.
    /// </summary>
    public interface IPinnedPublicKeyProvider
    {
        /// <summary>
        /// Tells whether a public key fingerprint (base64 SHA-256 of the Subject Public Key Info) is a pinned one.
        /// </summary>
        bool ValidatePublicKeyFingerprint(string fingerprint);
    }
}
