/*
 * Exception for an entry that already exists, with a default message and an optional inner
 * exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class AlreadyExistsException : Exception
    {
        public AlreadyExistsException(string message = "The entry already exists.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
