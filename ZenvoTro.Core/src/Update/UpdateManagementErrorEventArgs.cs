using System;

namespace ZenvoTro.Core.Update
{
    /// <summary>
    /// Raised when the download or the installation of an update fails.
    /// </summary>
    public class UpdateManagementErrorEventArgs : EventArgs
    {
    }
}
