/*
 * Exception taking a message plus, if given, the exception that caused it.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class CollectUnknownException : Exception
    {
        public CollectUnknownException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
