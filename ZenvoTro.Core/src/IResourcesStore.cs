/*
 * Key-based resource store: write from a stream with optional cancellation, read back as a handle.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core
{
    public interface IResourcesStore
    {
        Task SetResourceAsync(string key, Stream value, CancellationToken cancellationToken = default);
        Task<ResourceHandle> GetResourceAsync(string key);
    }
}
