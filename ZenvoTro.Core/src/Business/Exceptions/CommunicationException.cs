/*
 * Base class of AuthenticationException and NetworkException; its message is required.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class CommunicationException : Exception
    {
        public CommunicationException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
