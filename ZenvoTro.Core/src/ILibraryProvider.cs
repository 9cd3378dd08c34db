/*
 * Reports platform support and asynchronously returns the libraries folder and the list of
 * libraries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core
{
    public interface ILibraryProvider
    {
        bool IsPlatformSupported { get; }
        Task<ILocalFolder> GetLibrariesFolderAsync();
        Task<IEnumerable<ILibrary>> GetLibrariesAsync();
    }
}
