/*
 * Waits for server reconnection: a disposable awaiter whose WaitAsync yields a bool, built by a
 * factory from a connectivity detection service.
 */
using ZenvoTro.Core.Business;
using System;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Communication
{
    public interface IConnectionAwaiter : IDisposable
    {
        /// <summary>
        /// Waits until connection has been restored
        /// </summary>
        /// <returns></returns>
        Task<bool> WaitAsync(System.Threading.CancellationToken cancellationToken);
    }

    public interface IConnectionAwaiterFactory
    {
        /// <summary>
        /// The awaiter extends IDisposable, so callers own and dispose what this returns.
        /// </summary>
        IConnectionAwaiter GetConnectionAwaiter(IServerConnectivityDetectionService serverConnectivityDetectionService);
    }
}
