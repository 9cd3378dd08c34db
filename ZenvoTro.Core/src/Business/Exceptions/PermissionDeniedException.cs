/*
 * Exception for a denied permission, with a default message and an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class PermissionDeniedException : Exception
    {
        public PermissionDeniedException(string message = "Permission denied.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
