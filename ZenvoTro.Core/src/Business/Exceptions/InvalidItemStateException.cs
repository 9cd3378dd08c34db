/*
 * Exception for an item in an invalid state, with a default message and an optional inner
 * exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InvalidItemStateException : Exception
    {
        public InvalidItemStateException(string message = "The item is in an invalid state.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
