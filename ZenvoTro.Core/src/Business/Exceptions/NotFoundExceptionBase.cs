/*
 * Abstract base for not-found errors, keeping the list of ids that could not be found.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Exceptions
{
    public abstract class NotFoundExceptionBase : Exception
    {
        /// <summary>
        /// Stored as passed; it may be null.
        /// </summary>
        public IReadOnlyList<string> Ids { get; }

        protected NotFoundExceptionBase(IReadOnlyList<string> ids, string message = "Item not found", Exception inner = null) : base(message, inner)
        {
            Ids = ids;
        }
    }
}
