/*
 * Encrypts and decrypts data with Windows DPAPI, bound to the current user account and with no
 * extra entropy. The string overloads wrap the byte overloads. Text is UTF-8 encoded, encrypted
 * and then Base64 encoded, and Unprotect(string) undoes those steps in reverse order.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ZenvoTro.Core.Security;

namespace ZenvoTro.Windows.Business
{
    public class DataProtectionService : IDataProtectionService
    {
        public string Protect(string clearText)
        {
            if (clearText == null)
            {
                throw new ArgumentNullException(nameof(clearText));
            }

            byte[] plain = Encoding.UTF8.GetBytes(clearText);
            return Convert.ToBase64String(Protect(plain));
        }

        public byte[] Protect(byte[] clearBytes)
        {
            if (clearBytes == null)
            {
                throw new ArgumentNullException(nameof(clearBytes));
            }

            // CurrentUser scope ties the ciphertext to this Windows account's DPAPI key, so only
            // the same user can decrypt it.
            return ProtectedData.Protect(clearBytes, null, DataProtectionScope.CurrentUser);
        }

        public string Unprotect(string protectedText)
        {
            if (protectedText == null)
            {
                throw new ArgumentNullException(nameof(protectedText));
            }

            // Throws FormatException if the text is not Base64, so input should come from
            // Protect(string).
            byte[] cipher = Convert.FromBase64String(protectedText);
            byte[] plain = Unprotect(cipher);
            return Encoding.UTF8.GetString(plain);
        }

        public byte[] Unprotect(byte[] protectedBytes)
        {
            if (protectedBytes == null)
            {
                throw new ArgumentNullException(nameof(protectedBytes));
            }

            // Data that was protected by another user, or was altered, makes this call throw
            // CryptographicException.
            return ProtectedData.Unprotect(protectedBytes, null, DataProtectionScope.CurrentUser);
        }
    }
}
