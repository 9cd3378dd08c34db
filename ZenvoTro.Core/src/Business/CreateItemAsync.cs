/*
 * Delegate type for an asynchronous, cancellable callback that creates an item.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public delegate Task CreateItemAsync(ItemInfo itemInfo, CancellationToken cancellationToken);
}
