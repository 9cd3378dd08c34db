/*
 * Avatar lookup by relative URL: cache only, or cache with a download fallback that can be forced
 * to fetch again.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public interface IAvatarService
    {
        Task<string> GetAvatarFromCacheAsync(string relativeAvatarUrl);
        Task<string> GetAvatarFromCacheOrDownloadAsync(string relativeAvatarUrl, CancellationToken cancellationToken, bool forceDownloadAgain = false);
    }
}
