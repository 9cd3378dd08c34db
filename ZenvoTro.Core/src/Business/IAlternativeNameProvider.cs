/*
 * Contract proposing another path for a local entry, optionally forcing a new name.
 */
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business
{
    public interface IAlternativeNameProvider
    {
        Task<string> FindAlternativePathAsync(ILocalFileSystemEntry fileSystemEntry, bool forceNewName = false);
    }
}
