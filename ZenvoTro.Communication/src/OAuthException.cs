using System;
using System.Net.Http;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// The OAuth server answered a token request with an error (RFC 6749, section 5.2).
    /// </summary>
    public class OAuthException : HttpRequestException
    {
        /// <summary>
        /// Derives from HttpRequestException, so callers that catch HTTP failures also catch OAuth
        /// errors.
        /// </summary>
        public OAuthException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
