using System;
using Nito.AsyncEx;

namespace ZenvoTro.Core.Util
{
    /// <summary>
    /// Event arguments that let handlers defer the end of the event until their asynchronous work is done.
    /// </summary>
    public class AsyncEventArgs : EventArgs
    {
        private readonly IDeferralSource _deferralSource;

        /// <summary>
        /// Creates a new instance of <see cref="AsyncEventArgs"/>.
        /// </summary>
        /// <param name="deferralSource">The source of the deferrals the raiser waits for.</param>
        public AsyncEventArgs(IDeferralSource deferralSource)
        {
            _deferralSource = deferralSource;
        }

        /// <summary>
        /// Gets a deferral: the raiser waits until it is disposed.
        /// </summary>
        public IDisposable GetDeferral()
        {
            // A handler doing asynchronous work takes a deferral before its first await and
            // disposes it when done; the raiser waits until every deferral is disposed.
            return _deferralSource.GetDeferral();
        }
    }
}
