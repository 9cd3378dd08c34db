/*
 * Exception for a file that is too big, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class FileTooBigException : Exception
    {
        public FileTooBigException(string message = "The file is too big.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
