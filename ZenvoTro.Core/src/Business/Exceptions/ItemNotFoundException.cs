/*
 * Not-found error for items, forwarding missing ids, message and inner exception to the shared
 * base.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ItemNotFoundException : NotFoundExceptionBase
    {
        public ItemNotFoundException(IReadOnlyList<string> ids, string message = "Item not found", Exception inner = null) : base(ids, message, inner)
        {
        }
    }
}
