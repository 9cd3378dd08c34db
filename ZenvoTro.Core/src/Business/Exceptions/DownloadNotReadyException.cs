/*
 * Exception for a download that is not ready, with a default message and an optional inner
 * exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class DownloadNotReadyException : Exception
    {
        public DownloadNotReadyException(string message = "The download is not ready.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
