using System;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Update
{
    /// <summary>
    /// Describes the update found by <see cref="IUpdateManager.CheckUpdateAsync"/>.
    /// </summary>
    public class UpdateAvailableEventArgs : EventArgs
    {
        /// <summary>
        /// The update info is stored as given; null is not rejected.
        /// </summary>
        public UpdateAvailableEventArgs(UpdateInfo updateInfo)
        {
            UpdateInfo = updateInfo;
        }

        public UpdateInfo UpdateInfo { get; }
    }
}
