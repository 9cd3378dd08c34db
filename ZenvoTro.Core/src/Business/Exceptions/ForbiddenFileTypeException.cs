/*
 * Exception with a fixed forbidden-file-type message; the parameterless constructor forwards a
 * null inner exception to the other.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ForbiddenFileTypeException : Exception
    {
        public ForbiddenFileTypeException() : this(null)
        {
        }

        public ForbiddenFileTypeException(Exception inner = null) : base("Forbidden file type.", inner)
        {
        }
    }
}
