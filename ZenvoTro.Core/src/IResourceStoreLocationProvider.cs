/*
 * Resolves a resource key to a storage path asynchronously.
 */
using System.Threading.Tasks;

namespace ZenvoTro.Core
{
    public interface IResourceStoreLocationProvider
    {
        Task<string> GetResourcePathAsync(string key);
    }
}
