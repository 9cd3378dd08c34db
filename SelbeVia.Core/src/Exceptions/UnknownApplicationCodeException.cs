/*
 * Exception recording the application code that was not recognised, using a default message when
 * none is given.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
    public class UnknownApplicationCodeException : Exception
    {
        public string ApplicationCode;
        public UnknownApplicationCodeException(string applicationCode, string message = "Unknown application code", Exception inner = null) : base(message, inner)
        {
            ApplicationCode = applicationCode;
        }
    }
}
