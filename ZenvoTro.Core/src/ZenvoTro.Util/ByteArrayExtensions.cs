using System;

namespace ZenvoTro.Util
{
    /// <summary>
    /// Contains byte array extension methods.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Writes the bytes as lower case hexadecimal digits.
        /// </summary>
        public static string ToHexString(this byte[] bytes)
        {
            // Two digits per byte, so { 0x0A, 0xFF } gives "0aff"; an empty array gives an empty
            // string.
            return Convert.ToHexStringLower(bytes);
        }

        /// <summary>
        /// Writes the bytes as upper case hexadecimal digits.
        /// </summary>
        public static string ToHexStringUpper(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }
    }
}
