/*
 * Signals one or more incorrect or missing fields, holding lists of server exception details
 * grouped by key.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InvalidFieldException : Exception
    {
        /// <summary>
        /// The caller's dictionary is stored by reference, not copied.
        /// </summary>
        public IDictionary<string, IList<ServerExceptionDetail>> Details { get; }

        public InvalidFieldException(IDictionary<string, IList<ServerExceptionDetail>> details, string message = "At least one field is incorrect or missing", Exception inner = null) : base(message, inner)
        {
            Details = details;
        }
    }
}
