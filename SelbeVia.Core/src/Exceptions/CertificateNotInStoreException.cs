/*
 * Exception type that passes its message and an optional inner exception unchanged to the base.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class CertificateNotInStoreException : Exception
    {
        public CertificateNotInStoreException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
