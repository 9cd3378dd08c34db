/*
 * Lets a caller wait for a server connection to return, using randomized exponential backoff.
 * WaitAsync marks the awaiter as waiting and waits on an auto-reset event for up to the current
 * delay. Meanwhile, each network status change pings the server and sets the event if it answers,
 * which ends the wait early with true. A timeout returns false and makes the next wait longer. The
 * lock guards _waiting and _disposed, so a late network event cannot set the handle after Dispose.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Communication
{
    public class ConnectionAwaiter : IConnectionAwaiter, IDisposable
    {
        private static readonly ILogger Log = Logger.ForType<ConnectionAwaiter>();

        private readonly IServerConnectivityDetectionService _serverConnectivityDetectionService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        /// <summary>
        /// Auto-reset, so one signal releases one wait and then clears itself.
        /// </summary>
        private readonly AutoResetEvent _waitHandle;
        private readonly Random _random = new Random();
        private readonly object _waitHandleLock = new object();

        private const int InitialDelay = 500;
        /// <summary>
        /// Backoff base in milliseconds. It is doubled before each wait and set back to
        /// InitialDelay after a completed ping or a signaled wait.
        /// </summary>
        private int _delay;
        private bool _disposed;

        /// <summary>
        /// True only while WaitAsync runs. Network changes at other times are ignored without
        /// pinging.
        /// </summary>
        private bool _waiting;

        public ConnectionAwaiter(INetworkStatusMonitor networkStatusMonitor, IServerConnectivityDetectionService serverConnectivityDetectionService)
        {
            _networkStatusMonitor = networkStatusMonitor;
            _serverConnectivityDetectionService = serverConnectivityDetectionService;
            _waitHandle = new AutoResetEvent(false);
            _delay = InitialDelay;
            _networkStatusMonitor.NetworkStatusChanged += OnNetworkStatusChanged;
        }

        /// <summary>
        /// An async void event handler has no task to carry errors, so every exception is caught
        /// and logged below.
        /// </summary>
        private async void OnNetworkStatusChanged(object sender, EventArgs e)
        {
            try
            {
                lock (_waitHandleLock)
                {
                    if (_disposed || !_waiting)
                        return;
                }

                Log.Debug().WithMessage("NetworkAddressChanged occurred - Pinging...").Log();
                if (await _serverConnectivityDetectionService.TryCheckServerConnectivityAsync(CancellationToken.None))
                {
                    Log.Debug().WithMessage("Connection is now available").Log();
                    // State is checked again after the await, because the wait may have ended or
                    // the awaiter been disposed while the ping ran.
                    lock (_waitHandleLock)
                    {
                        if (!_disposed && _waiting)
                            _waitHandle.Set();
                    }
                }
                else
                {
                    Log.Debug().WithMessage("Connection is still unavailable").Log();
                }
                // Runs after any completed ping, successful or not, so the next wait starts again
                // from the short delay.
                ResetDelay();
            }
            catch (Exception ex)
            {
                Log.Error().WithException(ex).WithMessage("Error occurred while pinging server").Log();
            }
        }

        /// <inheritdoc />
        public async Task<bool> WaitAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (_disposed)
                    throw new ObjectDisposedException(nameof(ConnectionAwaiter));

                lock (_waitHandleLock)
                {
                    _waiting = true;
                }

                int actualDelay = GetWaitingDelay();

                // A true result is treated as the handle having been set by a successful ping.
                bool isWaitHandleSignaled = await _waitHandle.WaitOneAsync(actualDelay, cancellationToken);
                if (isWaitHandleSignaled)
                {
                    lock (_waitHandleLock)
                    {
                        _waiting = false;
                    }

                    Log.Debug().WithMessage("Connection became available before the end of the delay of {0} seconds", actualDelay / 1000).Log();

                    ResetDelay();

                    return true;
                }

                // On timeout the doubled delay is kept, so repeated failures lengthen the next
                // wait.
                return false;
            }
            finally
            {
                // Clears _waiting on every exit, including cancellation and exceptions, so network
                // changes stop triggering pings once nobody waits.
                lock (_waitHandleLock)
                {
                    _waiting = false;
                }
            }
        }

        /// <inheritdoc />
        public void Reset()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(ConnectionAwaiter));

            // Clears any pending signal, so a stale one cannot end the next wait at once.
            _waitHandle.Reset();
            ResetDelay();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (_waitHandleLock)
            {
                _networkStatusMonitor.NetworkStatusChanged -= OnNetworkStatusChanged;
                _waitHandle.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// Doubles the base while it is below 60000 ms, then applies jitter of 0.5 to under 1.5
        /// times. Example: from 500, the first wait uses 1000, giving 500 to 1499 ms. Doubling
        /// stops once the base reaches 64000, so waits stay under 96 seconds.
        /// </summary>
        private int GetWaitingDelay()
        {
            if (_delay < 60000)
            {
                _delay *= 2;
            }

            return (int)(_delay * (0.5 + _random.NextDouble()));
        }

        private void ResetDelay()
        {
            _delay = InitialDelay;
        }
    }
}
