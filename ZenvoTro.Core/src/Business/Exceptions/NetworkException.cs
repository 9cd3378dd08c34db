using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    /// <summary>
    /// The server or proxy could not be reached.
    /// </summary>
    public class NetworkException : CommunicationException
    {
        /// <summary>
        /// Unlike most exceptions here, both the message and the inner exception must be passed.
        /// </summary>
        public NetworkException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
