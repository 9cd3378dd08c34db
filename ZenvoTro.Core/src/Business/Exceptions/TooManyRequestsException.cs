/*
 * Rate-limit error taking its message from the inner exception, or "Too many requests" when inner
 * is null.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class TooManyRequestsException : CommunicationException
    {
        public TooManyRequestsException(Exception inner) : base(inner != null ? inner.Message : "Too many requests", inner)
        {
        }
    }
}
