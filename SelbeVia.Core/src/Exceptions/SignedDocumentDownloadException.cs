/*
 * Wraps an exception, reusing its message; inner must not be null.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class SignedDocumentDownloadException : Exception
    {
        public SignedDocumentDownloadException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
