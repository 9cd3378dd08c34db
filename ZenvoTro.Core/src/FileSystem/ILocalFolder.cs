using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// A local folder.
    /// </summary>
    public interface ILocalFolder : ILocalFileSystemEntry
    {
        /// <summary>
        /// Creates the folder and its missing parents.
        /// </summary>
        Task CreateAsync();

        Task DeleteAsync(bool recursive);
        Task<ILocalFile> GetFileAsync(string name);
        Task<ILocalFolder> GetFolderAsync(string name);
        /// <summary>
        /// Lists the files matching the wildcard pattern, such as "*.txt" or an exact name like
        /// "settings.json"; the default matches every name.
        /// </summary>
        Task<IEnumerable<ILocalFile>> GetFilesAsync(string searchPattern = "*");
        Task<IEnumerable<ILocalFolder>> GetFoldersAsync();

        /// <summary>
        /// Tells whether a file of the folder or of its subfolders is opened by a program that forbids sharing it.
        /// </summary>
        Task<bool> IsInUseAsync();
    }
}
