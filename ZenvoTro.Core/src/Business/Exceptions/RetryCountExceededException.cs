/*
 * Signals an exceeded retry count; the parameterless form uses the message "Retry count
 * exceeded.".
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class RetryCountExceededException : Exception
    {
        public RetryCountExceededException() : this("Retry count exceeded.")
        {
        }

        public RetryCountExceededException(string message) : base(message)
        {
        }
    }
}
