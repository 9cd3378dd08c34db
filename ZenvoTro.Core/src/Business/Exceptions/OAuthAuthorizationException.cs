using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    /// <summary>
    /// The OAuth authorization flow did not end with an authorization code.
    /// </summary>
    public class OAuthAuthorizationException : Exception
    {
        /// <summary>
        /// This takes only a message, so no inner exception can be attached.
        /// </summary>
        public OAuthAuthorizationException(string message) : base(message)
        {
        }
    }
}
