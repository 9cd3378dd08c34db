using System;
using System.Threading.Tasks;
using Nito.AsyncEx;
using ZenvoTro.Util;

namespace ZenvoTro.Core.Util
{
    /// <summary>
    /// Holds the handlers of <see cref="Changed"/> weakly, and waits for their deferrals when raising it.
    /// </summary>
    public class AsyncWeakChangeNotifier : IAsyncChangeNotifier
    {
        private readonly WeakEvent<EventHandler<AsyncEventArgs>> _changed = new WeakEvent<EventHandler<AsyncEventArgs>>();

        /// <inheritdoc />
        public event EventHandler<AsyncEventArgs> Changed
        {
            add => _changed.Add(value);
            remove => _changed.Remove(value);
        }

        /// <inheritdoc />
        public async Task RaiseChangedAsync(object sender)
        {
            // A new manager for each raise keeps the deferrals of separate raises apart.
            var deferralManager = new DeferralManager();
            _changed.Raise(sender, new AsyncEventArgs(deferralManager.DeferralSource));
            // Completes at once when no handler took a deferral, so a deferral taken after a
            // handler's first await may not be waited for.
            await deferralManager.WaitForDeferralsAsync();
        }
    }
}
