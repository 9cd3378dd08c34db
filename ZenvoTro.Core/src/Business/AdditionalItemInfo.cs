using System.Collections.Generic;
using System.Linq;

namespace ZenvoTro.Core.Business
{
    public class AdditionalItemInfo
    {
        /// <summary>
        ///   Gets or sets the path from root to the item, including the item itself.
        /// </summary>
        public IReadOnlyList<ItemInfo> Path { get; set; }

        /// <summary>
        ///   Gets or sets the total number of files in this item.
        /// </summary>
        public int? TotalFileCount { get; set; }

        /// <summary>
        ///   Gets or sets the total number of folders in this item.
        /// </summary>
        public int? TotalFolderCount { get; set; }

        /// <summary>
        ///   Gets or sets the total size of this item.
        /// </summary>
        public long? TotalSize { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Path is shown as "Name (Id)" parts joined by "/", for example "root (1)/docs (7)". A
            // null Path or null totals print as empty text.
            return $"TotalSize: {TotalSize}, Folders: {TotalFolderCount}, Files: {TotalFileCount}, Path: {string.Join("/", Path?.Select(x => $"{x.Name} ({x.Id})") ?? Enumerable.Empty<string>())}";
        }
    }
}
