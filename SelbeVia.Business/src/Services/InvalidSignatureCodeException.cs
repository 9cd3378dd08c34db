using System;

namespace SelbeVia.Business.Services
{
    /// <summary>
    /// The signature code is malformed, expired, or not signed with a trusted key.
    /// </summary>
    public class InvalidSignatureCodeException : Exception
    {
        /// <summary>
        /// inner is null when the token is valid but names no application code.
        /// </summary>
        public InvalidSignatureCodeException(Exception inner) : base("The signature code is not valid.", inner)
        {
        }
    }
}
