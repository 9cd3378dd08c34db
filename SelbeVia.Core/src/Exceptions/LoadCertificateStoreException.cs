/*
 * Wraps an exception and takes its message; a null inner throws NullReferenceException.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class LoadCertificateStoreException : Exception
    {
        public LoadCertificateStoreException(Exception inner) : base(inner.Message, inner)
        {
        }
    }
}
