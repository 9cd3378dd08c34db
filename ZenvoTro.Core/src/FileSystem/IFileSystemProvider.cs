using System.Threading.Tasks;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// Gives access to the files and folders of the local file system.
    /// </summary>
    public interface IFileSystemProvider
    {
        /// <summary>
        /// Gives an entry for the path, which may not exist yet; check ExistsAsync before reading.
        /// </summary>
        Task<ILocalFile> GetFileAsync(string path);
        Task<ILocalFolder> GetFolderAsync(string path);
        Task<ILocalFolder> GetTempFolderAsync();
    }
}
