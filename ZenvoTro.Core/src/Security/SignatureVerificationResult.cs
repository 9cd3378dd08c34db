namespace ZenvoTro.Core.Security
{
    /// <summary>
    /// The result of an Authenticode signature verification (the WinVerifyTrust status code).
    /// </summary>
    public enum SignatureVerificationResult : uint
    {
        /// <summary>
        /// Values are the raw WinVerifyTrust codes, so a returned status casts directly; only 0
        /// means valid.
        /// </summary>
        Valid = 0,
        ProviderUnknown = 0x800B0001,
        SubjectNotTrusted = 0x800B0004,
        NoSignature = 0x800B0100,
        ExplicitDistrust = 0x800B0111,
        SecuritySettings = 0x80092026,
    }
}
