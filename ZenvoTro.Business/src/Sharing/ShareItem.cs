using System.Collections.Generic;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Business.Sharing
{
    /// <summary>
    /// A local file or folder being shared, and where it goes on the server.
    /// </summary>
    public class ShareItem
    {
        public ILocalFileSystemEntry Item { get; set; }

        /// <summary>
        /// Set from the server reply once the item is uploaded.
        /// </summary>
        public string RemoteId { get; set; }

        public string RemoteParentId { get; set; }

        public string RemoteName { get; set; }

        /// <summary>
        /// The path below the sharing folder where the item goes; it is part of the upload resume
        /// key.
        /// </summary>
        public string RemoteParentPath { get; set; }

        /// <summary>
        /// The ids of the remote items from the sharing folder down to the item.
        /// </summary>
        public IList<string> RemotePath { get; set; }
    }
}
