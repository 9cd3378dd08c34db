/*
 * Exception for an interrupted transfer, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class TransferInterruptedException : Exception
    {
        public TransferInterruptedException(string message = "The transfer was interrupted.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
