/*
 * Raised when a token already links to an item so no new item can be created; exposes that linked
 * item id.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ItemCreationAlreadyExhaustedException : Exception
    {
        public string LinkedItemId { get; }

        public ItemCreationAlreadyExhaustedException(string itemId, string message = "The token is already linked with an itemId. Unable to create a new item.", Exception inner = null) : base(message, inner)
        {
            LinkedItemId = itemId;
        }
    }
}
