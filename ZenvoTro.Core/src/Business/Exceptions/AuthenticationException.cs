/*
 * A CommunicationException subtype whose message is required and whose inner exception is
 * optional.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class AuthenticationException : CommunicationException
    {
        public AuthenticationException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
