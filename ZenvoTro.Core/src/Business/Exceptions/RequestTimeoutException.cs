/*
 * Timeout communication error that reuses the inner exception's message when present, else a fixed
 * default.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class RequestTimeoutException : CommunicationException
    {
        public RequestTimeoutException(Exception inner = null) : base(inner != null ? inner.Message : "Server side request timeout", inner)
        {
        }
    }
}
