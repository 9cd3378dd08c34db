/*
 * Hands out local file and folder objects for paths, wrapping the synchronous System.IO types in
 * completed tasks; nothing here touches the disk or checks that the path exists.
 */
using System.IO;
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.FileSystem
{
    /// <summary>
    /// Gives access to the local file system through <see cref="System.IO"/>.
    /// </summary>
    public class FileSystemProvider : IFileSystemProvider
    {
        public Task<ILocalFile> GetFileAsync(string path)
        {
            return Task.FromResult<ILocalFile>(new LocalFile(path));
        }

        public Task<ILocalFolder> GetFolderAsync(string path)
        {
            return Task.FromResult<ILocalFolder>(new LocalFolder(path));
        }

        /// <summary>
        /// Path.GetTempPath is read on each call, so the folder follows the current temp setting.
        /// </summary>
        public Task<ILocalFolder> GetTempFolderAsync()
        {
            return GetFolderAsync(Path.GetTempPath());
        }
    }
}
