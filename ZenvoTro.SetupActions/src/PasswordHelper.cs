/*
 * Converts between clear text and DPAPI-protected Base64 text bound to the current Windows user,
 * so only that user's account can unprotect it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZenvoTro.SetupActions
{
    public static class PasswordHelper
    {
        public static string Protect(string clearText)
        {
            if (clearText == null)
            {
                throw new ArgumentNullException(nameof(clearText));
            }

            var clearBytes = Encoding.UTF8.GetBytes(clearText);
            // No extra entropy is passed, so Unprotect also passes null.
            var protectedBytes = ProtectedData.Protect(clearBytes, null, DataProtectionScope.CurrentUser);
            var protectedText = Convert.ToBase64String(protectedBytes);

            return protectedText;
        }

        public static string Unprotect(string base64ProtectedText)
        {
            var unprotectedBytes = ProtectedData.Unprotect(Convert.FromBase64String(base64ProtectedText), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(unprotectedBytes);
        }

        /// <summary>
        /// Takes plain Base64 text, decodes its bytes with Encoding.Default rather than UTF-8, then
        /// protects the result; null or invalid Base64 input throws from Convert.FromBase64String.
        /// </summary>
        public static string ConvertPassword(string oldPassword)
        {
            return PasswordHelper.Protect(DecryptBase64(oldPassword));
        }

        private static string DecryptBase64(string value)
        {
            byte[] data = Convert.FromBase64String(value);
            return Encoding.Default.GetString(data);
        }
    }
}
