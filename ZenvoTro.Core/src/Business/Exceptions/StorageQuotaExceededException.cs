/*
 * Exception for an exceeded storage quota, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class StorageQuotaExceededException : Exception
    {
        public StorageQuotaExceededException(string message = "Storage quota exceeded.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
