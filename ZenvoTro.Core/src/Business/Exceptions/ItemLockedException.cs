/*
 * Exception for a locked item, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ItemLockedException : Exception
    {
        public ItemLockedException(string message = "The item is locked.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
