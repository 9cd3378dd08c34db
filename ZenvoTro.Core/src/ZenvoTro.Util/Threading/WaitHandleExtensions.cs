using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Util.Threading
{
    public static class WaitHandleExtensions
    {
        /// <inheritdoc cref="WaitOneAsync(WaitHandle, int, CancellationToken)"/>
        public static Task<bool> WaitOneAsync(this WaitHandle handle, System.TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Truncated to whole milliseconds; Timeout.InfiniteTimeSpan becomes -1, an endless
            // wait.
            return handle.WaitOneAsync((int)timeout.TotalMilliseconds, cancellationToken);
        }

        /// <summary>
        /// Waits for the handle without blocking a thread: <c>true</c> if it was signaled, <c>false</c> once the timeout elapsed.
        /// </summary>
        /// <exception cref="System.OperationCanceledException"><paramref name="cancellationToken"/> was cancelled.</exception>
        public static async Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            // Asynchronous continuations keep the awaiting code off the wait callback's thread and
            // out of the cancellation callback.
            var signaled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            RegisteredWaitHandle registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => signaled.TrySetResult(!timedOut), null, millisecondsTimeout, true);
            try
            {
                // The first of signal, timeout or cancellation wins; later TrySet calls are
                // ignored.
                using (cancellationToken.Register(() => signaled.TrySetCanceled(cancellationToken)))
                {
                    return await signaled.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                // Stops the pending wait on every exit, including cancellation.
                registration.Unregister(null);
            }
        }
    }
}
