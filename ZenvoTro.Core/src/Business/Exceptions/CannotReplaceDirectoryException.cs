/*
 * Exception for a directory that cannot be replaced, with a default message and an optional inner
 * exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class CannotReplaceDirectoryException : Exception
    {
        public CannotReplaceDirectoryException(string message = "A directory cannot be replaced.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
