using System;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Exception thrown when trying to load a file as the wrong type.
    /// </summary>
    public class InvalidKeyTypeException : Exception
    {
        /// <inheritdoc/>
        public InvalidKeyTypeException(string message)
            : base(message)
        {
        }
    }
}
