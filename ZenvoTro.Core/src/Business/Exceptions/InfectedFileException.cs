/*
 * Exception for an infected file, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InfectedFileException : Exception
    {
        public InfectedFileException(string message = "The file is infected.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
