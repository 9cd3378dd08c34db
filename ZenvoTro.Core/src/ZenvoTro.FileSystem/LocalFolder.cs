/*
 * Wraps one local folder path: creating, deleting, listing and copying act directly on the disk
 * through Directory, and children are built by joining this path with a name. Listings are read in
 * full before the task returns. Copying walks the tree by having each child copy itself into the
 * new folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.FileSystem
{
    /// <summary>
    /// A folder of the local file system.
    /// </summary>
    public class LocalFolder : LocalFileSystemEntry, ILocalFolder
    {
        public LocalFolder(string path) : base(path)
        {
        }

        public override DateTime ModificationDateUtc
        {
            get => Directory.GetLastWriteTimeUtc(Path);
            set => Directory.SetLastWriteTimeUtc(Path, value);
        }

        public override Task<bool> ExistsAsync() => Task.FromResult(Directory.Exists(Path));

        public override async Task<ILocalFileSystemEntry> CopyAsync(ILocalFolder destination)
        {
            // The copy keeps this folder's name under the destination; CreateDirectory accepts an
            // existing folder, so copying onto one merges into it and file copies overwrite.
            var copy = new LocalFolder(System.IO.Path.Combine(destination.Path, Name));
            await copy.CreateAsync();
            foreach (ILocalFileSystemEntry entry in (await GetFilesAsync()).Concat<ILocalFileSystemEntry>(await GetFoldersAsync()))
            {
                await entry.CopyAsync(copy);
            }

            return copy;
        }

        public Task CreateAsync()
        {
            Directory.CreateDirectory(Path);
            return Task.CompletedTask;
        }

        public Task DeleteAsync(bool recursive)
        {
            Directory.Delete(Path, recursive);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only builds the object; the file or folder need not exist.
        /// </summary>
        public Task<ILocalFile> GetFileAsync(string name) => Task.FromResult<ILocalFile>(new LocalFile(System.IO.Path.Combine(Path, name)));

        public Task<ILocalFolder> GetFolderAsync(string name) => Task.FromResult<ILocalFolder>(new LocalFolder(System.IO.Path.Combine(Path, name)));

        public Task<IEnumerable<ILocalFile>> GetFilesAsync(string searchPattern = "*")
        {
            // The pattern matches this folder's files only, not those of subfolders; ToList reads
            // the listing now, so errors surface at this call.
            return Task.FromResult(Directory.EnumerateFiles(Path, searchPattern).Select(f => (ILocalFile)new LocalFile(f)).ToList().AsEnumerable());
        }

        public Task<IEnumerable<ILocalFolder>> GetFoldersAsync()
        {
            return Task.FromResult(Directory.EnumerateDirectories(Path).Select(d => (ILocalFolder)new LocalFolder(d)).ToList().AsEnumerable());
        }

        public Task<bool> IsInUseAsync()
        {
            // A missing folder is not in use; otherwise files of the whole tree are checked until
            // the first one in use.
            return Task.FromResult(Directory.Exists(Path) && Directory.EnumerateFiles(Path, "*", SearchOption.AllDirectories).Any(IsFileInUse));
        }

        private static bool IsFileInUse(string path)
        {
            try
            {
                // Opening for read-write with no sharing throws IOException while another handle
                // holds the file, which counts as in use; denied access counts as not in use.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
