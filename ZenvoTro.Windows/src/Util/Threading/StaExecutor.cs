using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Windows.Util.Threading
{
    /// <summary>
    /// Runs functions on a single-threaded apartment thread, as the shell and COM functions need.
    /// </summary>
    public sealed class StaExecutor
    {
        /// <summary>
        /// Unbounded queue with one consumer, so actions run one at a time in order.
        /// </summary>
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private StaExecutor()
        {
            var thread = new Thread(() =>
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    // Each queued action catches its own exceptions, so the thread survives a
                    // failing function.
                    action();
                }
            }) { Name = "STA executor", IsBackground = true };
            // The apartment must be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// A background thread, so it does not keep the process alive.
        /// </summary>
        public static StaExecutor Instance { get; } = new StaExecutor();

        /// <summary>
        /// Runs the function on an STA thread (the current one when it is one) and waits for its result or exception.
        /// </summary>
        public T Execute<T>(Func<T> function)
        {
            // Any STA thread runs the function inline. A call made from the executor's own thread
            // would otherwise wait on itself forever.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                return function();
            }

            var completion = new TaskCompletionSource<T>();
            _queue.Add(() =>
            {
                try
                {
                    completion.SetResult(function());
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                }
            });
            // Blocks the caller. GetResult rethrows the function's own exception, not an
            // AggregateException.
            return completion.Task.GetAwaiter().GetResult();
        }
    }
}
