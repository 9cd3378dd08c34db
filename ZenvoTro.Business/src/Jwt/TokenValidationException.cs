using System;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Exception thrown when a token is not valid: badly signed, by an unknown key, or expired.
    /// </summary>
    public class TokenValidationException : Exception
    {
        /// <inheritdoc/>
        public TokenValidationException()
            : base("The token is not valid.")
        {
        }

        /// <inheritdoc/>
        public TokenValidationException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }
}
