/*
 * Raised when a name clashes with an existing entity; carries that existing item, stored as given,
 * for the caller to inspect.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class EntityNameAlreadyInUseException : Exception
    {
        public ItemInfo ExistingItem { get; }

        public EntityNameAlreadyInUseException(ItemInfo existingItem, string message = "An entity with the same name already exists", Exception inner = null) : base(message, inner)
        {
            ExistingItem = existingItem;
        }
    }
}
