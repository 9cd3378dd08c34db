/*
 * Exception type that forwards a message and an optional inner exception to the base class.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class UnsupportedDocumentKindException : Exception
    {
        public UnsupportedDocumentKindException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
