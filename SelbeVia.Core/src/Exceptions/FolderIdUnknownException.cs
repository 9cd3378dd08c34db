/*
 * Exception made from a message and, optionally, the exception behind it.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class FolderIdUnknownException : Exception
    {
        public FolderIdUnknownException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
