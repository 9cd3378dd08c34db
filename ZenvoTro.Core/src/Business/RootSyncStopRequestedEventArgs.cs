using ZenvoTro.Core.Util;
using Nito.AsyncEx;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Event arguments for a request to stop the synchronization of a sync root.
    /// </summary>
    public class RootSyncStopRequestedEventArgs : AsyncEventArgs
    {
        /// <summary>
        /// Stop synchronization request for this sync root id.
        /// </summary>
        public string RootId { get; private set; }

        /// <summary>
        /// Creates a new instance of <see cref="RootSyncStopRequestedEventArgs"/>.
        /// </summary>
        /// <param name="rootId">Stop synchronization request for this sync root id.</param>
        /// <param name="deferralSource">Deferral source.</param>
        public RootSyncStopRequestedEventArgs(string rootId, IDeferralSource deferralSource) : base(deferralSource)
        {
            // The deferral source goes to AsyncEventArgs so handlers can defer completion. RootId
            // names the sync root to stop.
            RootId = rootId;
        }
    }
}
