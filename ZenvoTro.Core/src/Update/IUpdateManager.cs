using System;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Update
{
    /// <summary>
    /// Checks for a newer version of the application, then downloads and installs it.
    /// </summary>
    public interface IUpdateManager
    {
        /// <summary>
        /// Raised by CheckUpdateAsync when a newer version exists; NoUpdateAvailable is raised
        /// otherwise.
        /// </summary>
        event EventHandler<UpdateAvailableEventArgs> UpdateAvailable;
        event EventHandler NoUpdateAvailable;
        event EventHandler<UpdateDownloadingEventArgs> DownloadingUpdate;
        event EventHandler DownloadedUpdate;

        /// <summary>
        /// Raised before the installer runs; a handler may cancel the installation.
        /// </summary>
        event EventHandler<BeforeInstallingUpdateEventArgs> BeforeInstallingUpdate;

        /// <summary>
        /// Setting Cancel in BeforeInstallingUpdate stops the installation before the installer
        /// runs.
        /// </summary>
        event EventHandler InstallingUpdate;
        event EventHandler AbortedUpdate;
        event EventHandler<UpdateManagementErrorEventArgs> Error;

        /// <summary>
        /// Asks for the latest version and raises <see cref="UpdateAvailable"/> or <see cref="NoUpdateAvailable"/>.
        /// </summary>
        /// <param name="userInitiated">True when the user asked for the check.</param>
        Task CheckUpdateAsync(bool userInitiated = false);

        /// <summary>
        /// Downloads the installer of the given update, checks it and runs it.
        /// </summary>
        Task DownloadAndInstallUpdateAsync(UpdateInfo updateInfo);
    }
}
