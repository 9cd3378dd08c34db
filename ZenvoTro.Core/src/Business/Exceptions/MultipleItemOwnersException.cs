/*
 * Exception for items that have several owners, with a default message and an optional inner
 * exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class MultipleItemOwnersException : Exception
    {
        public MultipleItemOwnersException(string message = "The items have several owners.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
