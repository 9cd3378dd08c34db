using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Listens to the server for changes of the remote folders.
    /// </summary>
    public interface IServerEventListener
    {
        event EventHandler<RemoteFoldersChangedEventArgs> FoldersChanged;

        event EventHandler ConnectionError;

        event EventHandler RefreshNeeded;

        bool IsEnabled { get; }

        /// <summary>
        /// lastEventTags gives the point to resume from; changes after it are reported through
        /// FoldersChanged.
        /// </summary>
        Task StartAsync(LastEventTags lastEventTags, CancellationToken cancellationToken);

        Task StopAsync();
    }
}
