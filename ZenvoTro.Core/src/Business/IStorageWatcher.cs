using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public interface IStorageWatcher
    {
        event EventHandler StorageChanged;

        StorageInfo StorageInfo { get; }

        /// <summary>
        /// Refreshes now, whereas RequestRefreshStorage only marks the stats stale and returns
        /// void.
        /// </summary>
        Task RefreshStorageAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Signals that the storage stats must be updated (invalidates the special item caching)
        /// </summary>
        void RequestRefreshStorage();
    }
}
