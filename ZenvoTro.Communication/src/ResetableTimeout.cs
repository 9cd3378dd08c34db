/*
 * Restartable one-shot timer: each StartOrReset cancels the pending sleep and starts a fresh one
 * of length Timeout. Only a sleep that completes without cancellation or fault sets HasExpired and
 * invokes the callback. Nothing here sets HasExpired back to false, so it stays true after a later
 * restart.
 */
using ZenvoTro.Util.Threading;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Communication
{
    internal class ResetableTimeout
    {
        private readonly ISleeper _sleeper;
        private readonly Action _expirationCallback;
        private CancellationTokenSource _cts;

        public TimeSpan Timeout { get; }
        public bool HasExpired { get; private set; }

        public ResetableTimeout(ISleeper sleeper, TimeSpan timeout, Action expirationCallback)
        {
            _sleeper = sleeper;
            Timeout = timeout;
            _expirationCallback = expirationCallback;
        }

        public void StartOrReset()
        {
            _cts?.Cancel();

            _cts = new CancellationTokenSource();

            _sleeper.SleepAsync(Timeout, _cts.Token).ContinueWith(t =>
            {
                HasExpired = true;
                _expirationCallback?.Invoke();
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted, TaskScheduler.Default);
        }

        /// <summary>
        /// Cancels the current sleep so no callback fires; a later StartOrReset starts the timer
        /// again.
        /// </summary>
        public void Stop()
        {
            _cts?.Cancel();
        }
    }
}
