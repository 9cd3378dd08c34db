/*
 * Not-found error for contacts; passes the missing ids, message and inner exception straight to
 * the shared base.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ContactNotFoundException : NotFoundExceptionBase
    {
        public ContactNotFoundException(IReadOnlyList<string> ids, string message = "Contact not found", Exception inner = null) : base(ids, message, inner)
        {
        }
    }
}
