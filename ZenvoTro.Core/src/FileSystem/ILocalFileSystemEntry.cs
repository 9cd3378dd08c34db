using System;
using System.Threading.Tasks;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// A file or folder of the local file system, which may not exist yet.
    /// </summary>
    public interface ILocalFileSystemEntry
    {
        string Name { get; }
        string Path { get; }
        LocalFileAttributes Attributes { get; set; }
        DateTime ModificationDateUtc { get; set; }
        /// <summary>
        /// Entries may stand for paths that do not exist yet, so check this before reading or
        /// deleting.
        /// </summary>
        Task<bool> ExistsAsync();

        /// <summary>
        /// Copies the entry into <paramref name="destination"/>, replacing an entry of the same name.
        /// </summary>
        /// <returns>The copy.</returns>
        Task<ILocalFileSystemEntry> CopyAsync(ILocalFolder destination);
    }
}
