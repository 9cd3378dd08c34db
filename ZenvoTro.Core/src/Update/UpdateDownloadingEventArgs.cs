using System;

namespace ZenvoTro.Core.Update
{
    /// <summary>
    /// Raised when the download of an update starts.
    /// </summary>
    public class UpdateDownloadingEventArgs : EventArgs
    {
    }
}
