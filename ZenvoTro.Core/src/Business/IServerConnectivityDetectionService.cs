/*
 * Reports server reachability through two members: an event raised when connectivity changes, and
 * an async check that returns a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public interface IServerConnectivityDetectionService
    {
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        Task<bool> TryCheckServerConnectivityAsync(CancellationToken cancellationToken);
    }
}
