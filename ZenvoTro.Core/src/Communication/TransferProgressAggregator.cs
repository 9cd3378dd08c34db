using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Provides a mechanism to track multiple transfers progress and expose the sum of their aggregated progresses.
    /// </summary>
    public class TransferProgressAggregator
    {
        private class MutableProgress
        {
            public long Transferred { get; set; }
            public long Total { get; set; }
        }

        /// <summary>
        /// Keyed by the source object. The sender passed to the progress handler must be that same
        /// object, or a separate entry is created.
        /// </summary>
        private readonly Dictionary<object, MutableProgress> _sources = new Dictionary<object, MutableProgress>();

        /// <summary>
        ///   Raised when any of the source progresses.
        /// </summary>
        public event EventHandler<TransferProgressEventArgs> ProgressChanged;

        /// <summary>
        ///   Adds a progress source as track its progress.
        /// </summary>
        /// <typeparam name="T">Progress source type.</typeparam>
        /// <param name="source">Progress source.</param>
        /// <param name="addHandler">Handler used to register to the progress source raising <see cref="ProgressChanged" /> event.</param>
        /// <param name="transferred">Transferred value if known.</param>
        /// <param name="total">Total value if known.</param>
        public void AddSource<T>(T source, Action<T, EventHandler<TransferProgressEventArgs>> addHandler, long transferred = 0, long total = 0)
        {
            lock (_sources)
            {
                // The handler is attached only on first add. Adding an existing source again just
                // resets its values.
                if (!_sources.ContainsKey(source))
                {
                    _sources.Add(source, new MutableProgress());
                    addHandler(source, SourceTransferProgressChangedEventHandler);
                }

                _sources[source].Transferred = transferred;
                _sources[source].Total = total;
            }

            // No event is raised for a source that starts at zero.
            if (transferred != 0)
            {
                InvokeProgressChanged();
            }
        }

        /// <summary>
        ///   Removes a progress source.
        /// </summary>
        /// <typeparam name="T">Progress source type.</typeparam>
        /// <param name="source">Progress source.</param>
        /// <param name="removeHandler">Handler used to unregister from the progress source.</param>
        public void RemoveSource<T>(T source, Action<T, EventHandler<TransferProgressEventArgs>> removeHandler)
        {
            lock (_sources)
            {
                if (_sources.ContainsKey(source))
                {
                    _sources.Remove(source);
                    // The handler is detached only if the source was tracked. The event still
                    // fires so totals drop at once.
                    removeHandler(source, SourceTransferProgressChangedEventHandler);
                }
            }

            InvokeProgressChanged();
        }

        private void SourceTransferProgressChangedEventHandler(object source, TransferProgressEventArgs progressEventArgs)
        {
            lock (_sources)
            {
                // Updates with an unknown total are ignored, but the event is still raised with
                // the previous sums.
                if (progressEventArgs.Progress.Total != null)
                {
                    if (!_sources.ContainsKey(source))
                    {
                        _sources.Add(source, new MutableProgress());
                    }

                    _sources[source].Transferred = progressEventArgs.Progress.Transferred;
                    _sources[source].Total = progressEventArgs.Progress.Total.Value;
                }
            }

            // This is raised outside the lock so that subscribers never run while holding it.
            InvokeProgressChanged();
        }

        private void InvokeProgressChanged()
        {
            var transferred = 0L;
            var total = 0L;
            lock (_sources)
            {
                // These are plain sums. For example, 30 of 100 plus 20 of 100 gives 50 of 200, a
                // ratio of 0.25. All-zero totals become an unknown total.
                transferred = _sources.Sum(x => x.Value.Transferred);
                total = _sources.Sum(x => x.Value.Total);
            }

            ProgressChanged?.Invoke(this, new TransferProgressEventArgs(new TransferProgress(transferred, total)));
        }
    }
}
