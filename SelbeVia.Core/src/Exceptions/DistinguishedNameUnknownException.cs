/*
 * Exception type whose constructor forwards a message and an optional inner exception to the base.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class DistinguishedNameUnknownException : Exception
    {
        public DistinguishedNameUnknownException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
