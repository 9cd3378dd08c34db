/*
 * Builds a new ConnectionAwaiter on each call, pairing the shared network status monitor with the
 * given connectivity check. Each awaiter therefore keeps its own backoff and wait state, and
 * disposing one unsubscribes it from the monitor.
 */
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication
{
    public class ConnectionAwaiterFactory : IConnectionAwaiterFactory
    {
        private readonly INetworkStatusMonitor _networkStatusMonitor;

        public ConnectionAwaiterFactory(INetworkStatusMonitor networkStatusMonitor)
        {
            _networkStatusMonitor = networkStatusMonitor;
        }

        public IConnectionAwaiter GetConnectionAwaiter(IServerConnectivityDetectionService serverConnectivityDetectionService)
        {
            return new ConnectionAwaiter(_networkStatusMonitor, serverConnectivityDetectionService);
        }
    }
}
