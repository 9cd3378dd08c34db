/*
 * Exception for a signing certificate whose public key is not pinned, with a default message and
 * an optional inner exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class PublicKeyPinningException : Exception
    {
        public PublicKeyPinningException(string message = "The public key of the signing certificate is not pinned.", Exception inner = null) : base(message, inner)
        {
        }
    }
}
