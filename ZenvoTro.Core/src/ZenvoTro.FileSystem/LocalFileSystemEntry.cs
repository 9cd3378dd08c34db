/*
 * Shared base of local files and folders: it holds the absolute path and reads the name and
 * attributes from it on each access, leaving dates, existence and copying to the subclasses.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.FileSystem
{
    /// <summary>
    /// Base class of <see cref="LocalFile"/> and <see cref="LocalFolder"/>.
    /// </summary>
    public abstract class LocalFileSystemEntry : ILocalFileSystemEntry
    {
        protected LocalFileSystemEntry(string path)
        {
            // A relative path is resolved against the current directory now, so a later change of
            // directory does not move the entry.
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Path { get; protected set; }

        public string Name => System.IO.Path.GetFileName(System.IO.Path.TrimEndingDirectorySeparator(Path));

        public LocalFileAttributes Attributes
        {
            get => (LocalFileAttributes)File.GetAttributes(Path);
            set => File.SetAttributes(Path, (FileAttributes)value);
        }

        public abstract DateTime ModificationDateUtc { get; set; }

        public abstract Task<bool> ExistsAsync();

        public abstract Task<ILocalFileSystemEntry> CopyAsync(ILocalFolder destination);

        public override string ToString() => Path;
    }
}
