using System.ComponentModel;

namespace ZenvoTro.Core.Update
{
    /// <summary>
    /// Raised before a downloaded update is installed; setting <see cref="CancelEventArgs.Cancel"/> aborts the installation.
    /// </summary>
    public class BeforeInstallingUpdateEventArgs : CancelEventArgs
    {
    }
}
