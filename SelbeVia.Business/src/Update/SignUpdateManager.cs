/*
 * Checks for and installs application updates through the signing server. CheckUpdateAsync sends
 * the stored application code and the running version, then raises either NoUpdateAvailable or
 * UpdateAvailable with the server's answer. DownloadAndInstallUpdateAsync expects that same answer
 * back. It downloads the installer into the temporary folder and lets the updater prepare it.
 * Handlers of BeforeInstallingUpdate then get a chance to cancel, and if none does, the updater
 * executes the installer. Any failure on that path is logged, reported through Error and rethrown.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SelbeVia.Communication;
using SelbeVia.Core.Settings;
using SelbeVia.Core.Update;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Update;

namespace SelbeVia.Business.Update
{
    /// <summary>
    /// Asks the signing server for the latest version of the application, then downloads its installer and hands it to the <see cref="IUpdater"/>.
    /// </summary>
    public class SignUpdateManager : IUpdateManager
    {
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly IUpdater _updater;
        private readonly ILogger _logger;

        public event EventHandler<UpdateAvailableEventArgs> UpdateAvailable;
        public event EventHandler NoUpdateAvailable;
        public event EventHandler<UpdateDownloadingEventArgs> DownloadingUpdate;
        public event EventHandler DownloadedUpdate;
        public event EventHandler<BeforeInstallingUpdateEventArgs> BeforeInstallingUpdate;
        public event EventHandler InstallingUpdate;
        public event EventHandler AbortedUpdate;
        public event EventHandler<UpdateManagementErrorEventArgs> Error;

        public SignUpdateManager(ISigningCommunicationService signingCommunicationService, ISettingsProvider settingsProvider, IAppInfoProvider appInfoProvider,
                                 IFileSystemProvider fileSystemProvider, IUpdater updater, ILoggerFactory loggerFactory)
        {
            _signingCommunicationService = signingCommunicationService;
            _settingsProvider = settingsProvider;
            _appInfoProvider = appInfoProvider;
            _fileSystemProvider = fileSystemProvider;
            _updater = updater;
            _logger = loggerFactory.CreateLogger<SignUpdateManager>();
        }

        /// <inheritdoc />
        /// <remarks>An automatic check is skipped when the update settings say never to update.</remarks>
        public async Task CheckUpdateAsync(bool userInitiated = false)
        {
            // A user-initiated check always runs; only automatic checks honour NeverUpdate.
            if (!userInitiated && _settingsProvider.GetSettings<UpdateSettings>().NeverUpdate)
            {
                return;
            }

            var applicationCode = _settingsProvider.GetSettings<SignSettings>().ApplicationCode;
            // The answer comes back as a SignUpdateInfo, which carries the DownloadUrl that the
            // install path needs.
            var updateInfo = await _signingCommunicationService.CheckForUpdatesAsync(applicationCode, _appInfoProvider.Version.ToString());
            if (updateInfo.UpToDate)
            {
                NoUpdateAvailable?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                _logger.Info().WithMessage($"Update available: {updateInfo.Version}").Log();
                UpdateAvailable?.Invoke(this, new UpdateAvailableEventArgs(updateInfo));
            }
        }

        /// <inheritdoc />
        public async Task DownloadAndInstallUpdateAsync(UpdateInfo updateInfo)
        {
            try
            {
                // The cast requires the SignUpdateInfo that CheckUpdateAsync produced; any other
                // UpdateInfo throws InvalidCastException, which the catch below logs, reports and
                // rethrows.
                var downloadUrl = ((SignUpdateInfo)updateInfo).DownloadUrl;
                DownloadingUpdate?.Invoke(this, new UpdateDownloadingEventArgs());
                // The installer is named after the last segment of the URL path: for a URL whose
                // path ends in /files/setup.exe and has a ?x=1 query, the file is setup.exe in the
                // temporary folder, because LocalPath excludes the query.
                var installer = await (await _fileSystemProvider.GetTempFolderAsync()).GetFileAsync(Path.GetFileName(new Uri(downloadUrl).LocalPath));
                using (var stream = await installer.OpenWriteAsync())
                {
                    // Truncates the file first, so an older, longer download under the same name
                    // leaves no trailing bytes.
                    stream.SetLength(0);
                    await _signingCommunicationService.DownloadAsync(downloadUrl, stream);
                }
                DownloadedUpdate?.Invoke(this, EventArgs.Empty);

                // Both updater calls receive CancellationToken.None, so they cannot be cancelled
                // through a token.
                await _updater.PrepareAsync(installer.Path, updateInfo, CancellationToken.None);
                var beforeInstalling = new BeforeInstallingUpdateEventArgs();
                BeforeInstallingUpdate?.Invoke(this, beforeInstalling);
                // When a handler sets Cancel, ExecuteAsync is never reached. The prepared
                // installer stays in the temporary folder, and AbortedUpdate is raised instead of
                // InstallingUpdate.
                if (beforeInstalling.Cancel)
                {
                    AbortedUpdate?.Invoke(this, EventArgs.Empty);
                    return;
                }

                InstallingUpdate?.Invoke(this, EventArgs.Empty);
                await _updater.ExecuteAsync(installer.Path, updateInfo, CancellationToken.None);
            }
            catch (Exception ex)
            {
                _logger.Error().WithException(ex).WithMessage("The update could not be installed").Log();
                Error?.Invoke(this, new UpdateManagementErrorEventArgs());
                throw;
            }
        }
    }
}
