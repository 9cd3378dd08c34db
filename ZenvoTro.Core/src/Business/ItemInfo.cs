using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Business
{
    public class ItemInfo
    {
        public ItemInfo()
        {
            // New items default to IsMine = true. Callers must clear it explicitly for items that
            // are not linked.
            IsMine = true;
        }

        /// <summary>
        ///   Gets or sets the server id of this item.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///   Gets or sets the server id of the parent folder.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        ///   Gets or set the file or folder name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///   Indicates whether this item is a folder.
        /// </summary>
        public bool IsDirectory { get; set; }

        /// <summary>
        ///   Gets or sets the last known modification date of the item in UTC.
        /// </summary>
        public DateTime ModificationDateUtc { get; set; }

        /// <summary>
        ///   Gets or sets the size of the item (file size or 0 for a folder).
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        ///   Gets or sets the MIME type of the content of this item (or null if not provided).
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        ///   Gets or sets the MD5 checksum of the content of this item (or null if not provided).
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        ///   Gets or sets the SHA-1 checksum of the content of this item (or null if not provided).
        /// </summary>
        public string SHA1 { get; set; }

        /// <summary>
        ///   Gets or sets the SHA-256 checksum of the content of this item (or null if not provided).
        /// </summary>
        public string SHA256 { get; set; }

        /// <summary>
        ///   Indicates whether this item has completed its upload process (always true for folders).
        /// </summary>
        public bool IsComplete { get; set; }

        /// <summary>
        ///   Gets or sets lock information about this item (null if unlocked).
        /// </summary>
        public LockInfo Lock { get; set; }

        /// <summary>
        ///   Indicates whether this item is locked (equivalent of <see cref="Lock" /> != null).
        /// </summary>
        public bool IsLocked => Lock != null;

        /// <summary>
        ///   Gets or sets supported operation on this item.
        /// </summary>
        public ItemActions Actions { get; set; }

        /// <summary>
        ///   The number of child folders if this item is a folder.
        /// </summary>
        public int? ChildFolderCount { get; set; }

        /// <summary>
        ///   The number of child files if this item is a folder.
        /// </summary>
        public int? ChildFileCount { get; set; }

        /// <summary>
        ///   Gets or sets whether this item in correctly linked to the corresponding native file.
        /// </summary>
        public bool IsMine { get; set; }

        /// <summary>
        ///   Share item info.
        /// </summary>
        public IReadOnlyList<Business.Sharing.ShareMembership> SharedAs { get; set; }

        /// <summary>
        ///   Type of version the item was retrieved from.
        /// </summary>
        public VersionType Version { get; set; }

        /// <summary>
        ///   Gets or sets the sync root id of the sync root that matches the item.
        /// </summary>
        public string SyncRootId { get; set; }

        /// <summary>
        ///   Gets or sets the relative path to the sync root root directory.
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// Force sync over the whole directory tree of that directory.
        /// </summary>
        public bool ForceSync { get; set; }

        /// <summary>
        /// Gets or sets the collaborative type of the item.
        /// </summary>
        public CollaborativeType CollaborativeType { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Null fields fall back so the output always has a fixed shape. For example, an item
            // with no Id, no RelativePath and Name "a.txt" prints as [? File] "a.txt".
            var id = Id ?? "?";
            var path = RelativePath ?? Name;
            var itemType = IsDirectory ? "Directory" : "File";

            return $"[{id} {itemType}] \"{path}\"";
        }

        /// <summary>
        /// This is a shallow copy. Reference members such as Lock and SharedAs are shared with the
        /// original, so mutating them through the clone also changes this item. Reassigning a
        /// property on the clone does not.
        /// </summary>
        public ItemInfo Clone()
        {
            return (ItemInfo)MemberwiseClone();
        }
    }
}
