namespace ZenvoTro.Core.Security
{
    /// <summary>
    /// Encrypts and decrypts data for the current user, so that stored secrets are never kept in clear.
    /// </summary>
    public interface IDataProtectionService
    {
        string Protect(string clearText);
        byte[] Protect(byte[] clearBytes);
        /// <summary>
        /// Reverses Protect for data protected for the current user.
        /// </summary>
        string Unprotect(string protectedText);
        byte[] Unprotect(byte[] protectedBytes);
    }
}
