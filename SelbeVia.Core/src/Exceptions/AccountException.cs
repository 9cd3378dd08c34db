/*
 * Exception built from a message and an optional causing exception.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class AccountException : Exception
    {
        public AccountException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
