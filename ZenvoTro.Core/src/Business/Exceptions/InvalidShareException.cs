/*
 * Share-related error that records a path; all three constructors store it, and the first leaves
 * the message to the base Exception default.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InvalidShareException : Exception
    {
        private readonly string _path;

        public InvalidShareException(string path)
        {
            _path = path;
        }

        public InvalidShareException(string message, string path) : base(message)
        {
            _path = path;
        }

        public InvalidShareException(string message, Exception inner, string path) : base(message, inner)
        {
            _path = path;
        }

        public string Path => _path;
    }
}
