/*
 * Keeps a cached storage quota in step with the server while an account of user type User is
 * logged in, and raises StorageChanged after each successful fetch. Login fetches the quota,
 * raises the event and starts one background loop. Logout cancels that loop and awaits it. The
 * loop refreshes every five minutes, or sooner when RequestRefreshStorage signals the shared wait
 * handle, but it first waits until 30 seconds have passed since the last update. Refreshes
 * requested by callers and by the loop both go through RefreshStorageAsync, whose lock and
 * _lastUpdate timestamp drop a request made before the last completed update.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Util;
using ZenvoTro.Util.Threading;
using Nito.AsyncEx;
using Unity;

namespace ZenvoTro.Business
{
    public class StorageWatcher : IStorageWatcher
    {
        private static readonly ILogger Log = Logger.ForType<StorageWatcher>();

        /// <summary>
        /// Serializes StartAsync and StopAsync, so at most one watch loop and one token source
        /// exist at a time.
        /// </summary>
        private readonly AsyncLock _watchTaskLock = new AsyncLock();

        private Task _watchTask;
        private CancellationTokenSource _watchCancellationTokenSource;
        /// <summary>
        /// Auto-reset: one Set wakes the loop once, and several Sets made before the loop waits
        /// still cause a single early refresh.
        /// </summary>
        private readonly AutoResetEvent _waitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Starts as unlimited, so RequestRefreshStorage does nothing until a fetched quota reports
        /// a limit.
        /// </summary>
        private StorageInfo _storageInfo = StorageInfo.UnlimitedStorage;

        [Dependency]
        public IAccountService AccountService { get; set; }

        [Dependency]
        public IPostfilesCommunicationService PostfilesCommunicationService { get; set; }

        [Dependency]
        public ITimeService TimeService { get; set; }

        /// <summary>
        /// Time of the last successful fetch. It is written under _lastUpdateLock, and the loop
        /// also reads it to throttle early refreshes.
        /// </summary>
        DateTime _lastUpdate;
        readonly AsyncLock _lastUpdateLock = new AsyncLock();

        [InjectionMethod]
        public void OnAfterInjection()
        {
            AccountService.LoggedIn += AccountServiceOnLoggedIn;
            AccountService.LoggedOut += AccountServiceOnLoggedOut;
        }

        private async void AccountServiceOnLoggedOut(object sender, AsyncEventArgs loggedOutEventArgs)
        {
            // The deferral is held until StopAsync completes or its failure is logged.
            using (loggedOutEventArgs.GetDeferral())
            {
                try
                {
                    await StopAsync();
                }
                catch (Exception ex)
                {
                    Log.Error()
                       .WithException(ex)
                       .WithMessage("Storage watch interruption failed")
                       .Log();
                }
            }
        }

        private async void AccountServiceOnLoggedIn(object sender, AsyncEventArgs loggedInEventArgs)
        {
            using (loggedInEventArgs.GetDeferral())
            {
                try
                {
                    var userInformation = AccountService.AsgardUserInfo;
                    // Also returns when no user info is available, because a null user type does
                    // not equal User.
                    if (userInformation?.UserType != UserType.User)
                        return;

                    // Fetches directly instead of through RefreshStorageAsync, so this login fetch
                    // leaves _lastUpdate unchanged.
                    _storageInfo = await PostfilesCommunicationService.GetStorageAsync();
                    OnStorageChanged();
                    await StartAsync();
                }
                catch (Exception ex)
                {
                    Log.Error()
                       .WithException(ex)
                       .WithMessage("Storage watch start failed")
                       .Log();
                }
            }
        }

        public event EventHandler StorageChanged;

        public StorageInfo StorageInfo => _storageInfo;

        public async Task RefreshStorageAsync(CancellationToken cancellationToken = default)
        {
            // The time is taken before the lock is acquired, so a call that waited behind a newer
            // completed refresh is dropped. For example, a call stamped 10:00:00 that waits while
            // one stamped 10:00:01 finishes returns without fetching.
            var updateTime = TimeService.UtcNow;

            using (await _lastUpdateLock.LockAsync(cancellationToken))
            {
                if (updateTime < _lastUpdate)
                    return;

                try
                {
                    _storageInfo = await PostfilesCommunicationService.GetStorageAsync(cancellationToken);
                    _lastUpdate = updateTime;
                    OnStorageChanged();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so the loop ends and RunWatchAsync logs a normal
                    // stop. Other errors are only logged, and the previous quota is kept.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error()
                       .WithException(ex)
                       .WithMessage("Error refreshing storage")
                       .Log();
                }
            }
        }

        public void RequestRefreshStorage()
        {
            // Unlimited storage gets no early refresh, but the five-minute loop still runs.
            if (!StorageInfo.IsLimited)
                return;

            _waitHandle.Set();
        }

        private async Task StartAsync()
        {
            // This unlocked check skips the lock when a loop is already running. It is repeated
            // under the lock because another caller may have started the loop in the meantime.
            if (_watchTask != null)
                return;

            using (await _watchTaskLock.LockAsync())
            {
                if (_watchTask != null)
                    return;

                _watchCancellationTokenSource?.Dispose();
                _watchCancellationTokenSource = new CancellationTokenSource();

                _watchTask = RunWatchAsync(_watchCancellationTokenSource.Token);
            }
        }

        private async Task RunWatchAsync(CancellationToken token)
        {
            try
            {
                // Runs the loop on the thread pool. The loop only ends by an exception, so the two
                // catch blocks are its only exits.
                await Task.Run(() => RefreshStorageLoopAsync(token), token);
            }
            catch (OperationCanceledException)
            {
                Log.Info()
                   .WithMessage("Storage watcher has stopped normally.")
                   .Log();
            }
            catch (Exception ex)
            {
                Log.Error()
                   .WithMessage("Storage watcher has stopped because of an error")
                   .WithException(ex)
                   .Log();
            }
        }

        private async Task StopAsync()
        {
            if (_watchTask == null)
                return;

            using (await _watchTaskLock.LockAsync())
            {
                if (_watchTask == null)
                    return;

                // Cancels first so the loop exits, then awaits it. RunWatchAsync catches the
                // cancellation, so the await does not throw for it.
                _watchCancellationTokenSource.Cancel();
                await _watchTask;
                _watchTask = null;
                _watchCancellationTokenSource.Dispose();
                _watchCancellationTokenSource = null;
            }
        }

        protected virtual void OnStorageChanged()
        {
            StorageChanged?.Invoke(this, EventArgs.Empty);
        }

        private async Task RefreshStorageLoopAsync(CancellationToken cancellationToken = default)
        {
            var refreshStorageExpirationTimeout = TimeSpan.FromMinutes(5);
            var minimalUpdateStorageInterval = TimeSpan.FromSeconds(30);

            while (true)
            {
                // True when signalled and false after five minutes. In both cases a refresh
                // follows.
                if (await _waitHandle.WaitOneAsync(refreshStorageExpirationTimeout, cancellationToken))
                {
                    var timeFromPreviousUpdate = TimeService.UtcNow - _lastUpdate;

                    // Example: if the loop is signalled 10 seconds after the last update, it waits
                    // 20 more seconds before fetching.
                    if (timeFromPreviousUpdate < minimalUpdateStorageInterval)
                        await Task.Delay(minimalUpdateStorageInterval - timeFromPreviousUpdate, cancellationToken);
                }

                await RefreshStorageAsync(cancellationToken);
            }
        }
    }
}
