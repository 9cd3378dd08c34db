/*
 * Contract turning a local file into a data URL string asynchronously.
 */
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business
{
    public interface IDataUrlEncoder
    {
        Task<string> EncodeFileAsync(ILocalFile file);
    }
}
