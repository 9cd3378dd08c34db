/*
 * Cancellable asynchronous contract to lock and to unlock an item.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public interface ILockService
    {
        Task LockAsync(ItemInfo item, CancellationToken cancellationToken);
        Task UnlockAsync(ItemInfo item, CancellationToken cancellationToken);
    }
}
