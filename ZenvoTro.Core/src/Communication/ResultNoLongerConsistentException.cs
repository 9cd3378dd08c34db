using System;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// Thrown when a paged result changed on the server while its pages were being read.
    /// </summary>
    public class ResultNoLongerConsistentException : Exception
    {
        /// <summary>
        /// LazilyLoadPagesAsync catches this to clear the items and restart from the first page.
        /// </summary>
        public ResultNoLongerConsistentException(string message) : base(message)
        {
        }
    }
}
