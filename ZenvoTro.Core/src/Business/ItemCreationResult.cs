/*
 * Wraps the path returned for a created item, and exposes the path's last element as the item.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenvoTro.Core.Business
{
    public class ItemCreationResult
    {
        public IReadOnlyList<ItemInfo> RelativePath { get; }
        public ItemInfo Item { get; }

        public ItemCreationResult(IReadOnlyList<ItemInfo> relativePath)
        {
            RelativePath = relativePath;
            // Last() throws on a null or empty list, so the path needs at least one entry.
            this.Item = relativePath.Last();
        }
    }
}
