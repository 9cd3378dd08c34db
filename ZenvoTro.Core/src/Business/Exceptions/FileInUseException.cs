/*
 * Exception for a file in use, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class FileInUseException : Exception
    {
        public FileInUseException(string message = "The file is in use.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
