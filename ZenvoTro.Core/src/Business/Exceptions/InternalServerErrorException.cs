/*
 * Uses "Internal server error." whenever the message is omitted or passed as null.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InternalServerErrorException : Exception
    {
        public InternalServerErrorException(string message = null, Exception inner = null) : base(message ?? "Internal server error.", inner)
        {
        }
    }
}
