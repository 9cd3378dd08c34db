using System;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// Thrown when one or more files are deemed invalid. 
    /// </summary>
    public class InvalidFilesException : Exception
    {
        /// <summary>
        /// Only a message constructor exists, so no inner exception can be attached.
        /// </summary>
        public InvalidFilesException(string message)
            : base(message)
        {
        }
    }
}
