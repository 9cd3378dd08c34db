namespace SelbeVia.ViewModels.Dialogs
{
    #region using statements

    using System;
    using System.IO;
    using System.Windows.Input;
    using ZenvoTro.Mvvm;
    using ICSharpCode.SharpZipLib.Zip;
    using SelbeVia.Business.Settings;
    using SelbeVia.Communication;
    using SelbeVia.ViewModels.Services;
    using System.Diagnostics;
    using NString;
    using System.Threading.Tasks;
    using SelbeVia.Core.Business;
    using ZenvoTro.Core.Logging;
    using ZenvoTro.Core.Update;
    using ZenvoTro.Core.Communication;
    using ZenvoTro.Core;
    using ZenvoTro.Core.Configuration;

    #endregion

    /// <summary>
    /// Implements IProgress&lt;TransferProgress&gt; so it can serve as a progress sink for a
    /// transfer; each report rewrites the update label.
    /// </summary>
    public class AboutDialogViewModel : DialogViewModelBase, IProgress<TransferProgress>
    {
        #region private fields
        #region services
        /// <summary>
        /// Raises the update lifecycle events subscribed in the constructor and performs the check,
        /// download and install calls used by the check command.
        /// </summary>
        private readonly IUpdateManager _updateManager;
        /// <summary>
        /// Supplies disposable wait-cursor scopes wrapped around the update check and the download.
        /// </summary>
        private readonly ICursorService _cursorService;
        private readonly IDialogService _dialogService;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IFileSelectionProvider _fileSelectionProvider;
        /// <summary>
        /// Runs the interactive log export behind DiagnosticCommand.
        /// </summary>
        private readonly ILogExporter _logExporter;
        #endregion
        #region bindables
        /// <summary>
        /// Compared with UpdateStep.None by IsCheckingUpdate, which gates CheckForUpdateCommand.
        /// </summary>
        private UpdateStep _updateStep;
        /// <summary>
        /// Backing fields for the two bindable update-label properties; the constructor sets them
        /// to the check-for-update text and its icon.
        /// </summary>
        private string _updateLabelText;
        private string _updateLabelIcon;
        #endregion
        #region commands
        /// <summary>
        /// Each command is created on first access by its getter and then cached, so every binding
        /// receives the same instance.
        /// </summary>
        private ICommand _checkForUpdateCommand;
        private ICommand _licenseTermsCommand;
        private ICommand _diagnosticCommand;
        #endregion
        #endregion


        /// <summary>
        /// Created in the constructor with this class as the logger category; every error logged
        /// here goes through it.
        /// </summary>
        private ILogger Logger { get; set; }



        /// <summary>
        /// Stores the services, attaches handlers for the six update-manager lifecycle events that
        /// drive the update label, and adds the OK button.
        /// </summary>
        public AboutDialogViewModel(IUpdateManager updateManager, ILoggerFactory loggerFactory, ICursorService cursorService, IDialogService dialogService, ISettingsProvider settingsProvider, IFileSelectionProvider fileSelectionProvider, ILogExporter logExporter)
        {
            _updateManager = updateManager;
            _cursorService = cursorService;
            _dialogService = dialogService;
            _settingsProvider = settingsProvider;
            _fileSelectionProvider = fileSelectionProvider;
            _logExporter = logExporter;

            Logger = loggerFactory.CreateLogger<AboutDialogViewModel>();

            _updateManager.DownloadingUpdate += _updateManager_DownloadingUpdate;
            _updateManager.DownloadedUpdate += _updateManager_DownloadedUpdate;
            _updateManager.BeforeInstallingUpdate += _updateManager_BeforeInstallingUpdate;
            _updateManager.InstallingUpdate += _updateManager_InstallingUpdate;
            _updateManager.AbortedUpdate += _updateManager_AbortedUpdate;
            _updateManager.Error += _updateManager_Error;

            // Initial label state; the error and abort handlers put the icon back to this same
            // value.
            UpdateLabelText = Localization.Strings.CheckForUpdateText;
            UpdateLabelIcon = "\uE9E1";
            // The single OK button returns true as the dialog result and is marked as the default
            // button.
            DialogButton buttonOk = new DialogButton { DialogResult = true, IsDefault = true, Text = Localization.Strings.OkDialogButton };
            RightButtons.Add(buttonOk);
        }

        /// <summary>
        /// Error and abort both restore the idle icon while changing the text to describe what
        /// happened.
        /// </summary>
        private void _updateManager_Error(object sender, UpdateManagementErrorEventArgs e)
        {
            UpdateLabelText = Localization.Strings.UpdateErrorText;
            UpdateLabelIcon = "\uE9E1";
        }

        private void _updateManager_AbortedUpdate(object sender, EventArgs e)
        {
            UpdateLabelText = Localization.Strings.UpdateCancelledText;
            UpdateLabelIcon = "\uE9E1";
        }

        private void _updateManager_InstallingUpdate(object sender, EventArgs e)
        {
            UpdateLabelText = Localization.Strings.UpdateInstallingText;
            UpdateLabelIcon = "\uE980";
        }

        /// <summary>
        /// No label change, so the downloading text, possibly with a suffix from Report, stays
        /// until InstallingUpdate replaces it.
        /// </summary>
        private void _updateManager_DownloadedUpdate(object sender, EventArgs e)
        {

        }

        private void _updateManager_DownloadingUpdate(object sender, UpdateDownloadingEventArgs e)
        {
            UpdateLabelText = Localization.Strings.UpdateDownloadingText;
            UpdateLabelIcon = "\uE93E";
        }

        /// <summary>
        /// Leaves both the label and the event arguments untouched.
        /// </summary>
        private void _updateManager_BeforeInstallingUpdate(object sender, BeforeInstallingUpdateEventArgs e)
        {

        }

        #region public properties

        public String Title => Localization.Strings.AboutDialogAboutText;

        public String ProductName => this.AppInfoProvider.ProductName;

        /// <summary>
        /// Joins the localized version caption and AppInfoProvider.Version with one space.
        /// </summary>
        public string ProductVersion => $"{Localization.Strings.AboutDialogVersionText} {this.AppInfoProvider.Version}";

        /// <summary>
        /// The year is read from the local clock each time the property is evaluated, and the
        /// localized notice goes on a second line after a CRLF.
        /// </summary>
        public string Copyright => "© " + DateTime.Now.Year + " " + this.AppInfoProvider.CompanyName + "\r\n" + Localization.Strings.Copyright;



        #endregion

        #region DialogViewModelBase implementation

        /// <summary>
        /// Always resolves to true; the Task.Run wrapper only makes the result asynchronous and
        /// performs no check.
        /// </summary>
        public async Task<bool> OnValidate()
        {

            return await Task.Run(() =>
            {
                return true;
            });
        }


        /// <summary>
        /// Progress callback from IProgress&lt;TransferProgress&gt;: appends the value's string
        /// form in parentheses to the downloading text and leaves the icon as DownloadingUpdate set
        /// it.
        /// </summary>
        public void Report(TransferProgress value)
        {
            UpdateLabelText = Localization.Strings.UpdateDownloadingText + $" ({value})";
        }

        #endregion

        #region Bindable properties

        /// <summary>
        /// Bound label text; written by the constructor, the update event handlers and Report.
        /// </summary>
        public String UpdateLabelText
        {
            get { return _updateLabelText; }
            set
            {
                Set(ref _updateLabelText, value);
            }
        }

        /// <summary>
        /// Bound icon glyph, given as a single-character escape; the handlers switch it among three
        /// values.
        /// </summary>
        public String UpdateLabelIcon
        {
            get { return _updateLabelIcon; }
            set
            {
                Set(ref _updateLabelIcon, value);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns true as soon as one launch attempt does not throw and false when both throw; a
        /// true result only means a process was started.
        /// </summary>
        private bool TryOpenUrl(string url)
        {
            try
            {
                // UseShellExecute lets the shell choose the handler registered for the URL instead
                // of treating the URL as an executable path.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return true;
            }
            catch (Exception)
            {
                //This tries to open the URL with IE instead
            }
            try
            {
                // Quoting keeps a URL that contains spaces together as a single command-line
                // argument.
                string argument = "\"" + url + "\"";
                Process.Start("IExplore.exe", argument);
                return true;
            }
            catch
            {
                // could not open the url
            }

            return false;
        }

        /// <summary>
        /// Recursively adds folder and its contents to zipFile, naming each entry by cutting root's
        /// length off the front of its full path. For example, root C:\data and folder C:\data\logs
        /// give the directory entry \logs and the file entry \logs\a.txt. When folder equals root
        /// the name is empty, so no directory entry is made for the root itself. folder must start
        /// with root.
        /// </summary>
        private static void AddFolderToZip(ZipFile zipFile, string root, string folder)
        {
            string entry = folder.Substring(root.Length);

            if (entry.Length > 0)
            {
                zipFile.AddDirectory(entry);
            }

            foreach (string path in Directory.GetFiles(folder))
            {
                entry = path.Substring(root.Length);

                zipFile.Add(path, entry);
            }

            // Subfolders are handled after the folder's own files, depth first.
            foreach (string path in Directory.GetDirectories(folder))
            {
                AddFolderToZip(zipFile, root, path);
            }
        }

        /// <summary>
        /// Copies settings.json and log.txt from sourcePath to destinationPath, overwriting
        /// existing copies, then copies every file matching log*.txt anywhere under sourcePath.
        /// Each target path is the source path with sourcePath replaced by destinationPath, which
        /// mirrors subfolder names.
        /// </summary>
        private void CopyDirectory(string sourcePath, string destinationPath)
        {
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            // Both fixed files must exist in sourcePath, because File.Copy throws when its source
            // file is missing.
            File.Copy(Path.Combine(sourcePath, "settings.json"), Path.Combine(destinationPath, "settings.json"), true);
            File.Copy(Path.Combine(sourcePath, "log.txt"), Path.Combine(destinationPath, "log.txt"), true);

            // log.txt also matches this pattern and is copied again here; overwrite is true, so
            // the repeat does not throw.
            foreach (var file in Directory.GetFiles(sourcePath, "log*.txt", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(sourcePath, destinationPath), true);
            }

        }



        #endregion
        #region Commands

        /// <summary>
        /// Can execute only while IsCheckingUpdate is false.
        /// </summary>
        public ICommand CheckForUpdateCommand
        {
            get
            {
                return _checkForUpdateCommand ?? (_checkForUpdateCommand = new AsyncDelegateCommand(CheckForUpdateAction,
                           () => { return !IsCheckingUpdate; }));
            }
        }
        /// <summary>
        /// Runs one manual check under a wait cursor. The availability handlers are attached before
        /// CheckUpdateAsync and removed in finally, so each run leaves no extra subscription
        /// behind. Without the removal, a second run would show each result message twice.
        /// </summary>
        private async Task CheckForUpdateAction()
        {
            using (_cursorService.ShowWaitCursor())
            {
                try
                {
                    _updateManager.UpdateAvailable += _updateManager_UpdateAvailable;
                    _updateManager.NoUpdateAvailable += _updateManager_NoUpdateAvailable;

                    await _updateManager.CheckUpdateAsync(true);
                }
                catch (Exception ex)
                {
                    // A failed check is logged and then reported with an information-type dialog
                    // rather than an error-type one.
                    Logger.Error("CheckForUpdateAction")
                          .WithException(ex)
                          .WithMessage("Error in the check of updates")
                          .Log();
                    _dialogService.ShowMessage(Localization.Strings.CheckUpdate_Error, Localization.Strings.UpdateTitle,
                                               MessageDialogType.Information);
                }
                finally
                {
                    _updateManager.UpdateAvailable -= _updateManager_UpdateAvailable;
                    _updateManager.NoUpdateAvailable -= _updateManager_NoUpdateAvailable;
                }
            }
        }

        /// <summary>
        /// Raised during a check that finds no newer version; tells the user so.
        /// </summary>
        private void _updateManager_NoUpdateAvailable(object sender, EventArgs e)
        {
            _dialogService.ShowMessage(Localization.Strings.CheckUpdate_NoUpdate,
                                       Localization.Strings.UpdateTitle,
                                       MessageDialogType.Information);
        }

        /// <summary>
        /// async void because it is an event handler, and the raiser cannot await it or catch what
        /// it throws, so both stages are wrapped in try/catch and only logged. The user is told an
        /// update exists before the download starts, and the wait cursor covers the whole download
        /// and install.
        /// </summary>
        private async void _updateManager_UpdateAvailable(object sender, UpdateAvailableEventArgs e)
        {
            try
            {
                _dialogService.ShowMessage(Localization.Strings.CheckUpdate_Maj,
                                           Localization.Strings.UpdateTitle,
                                           MessageDialogType.Information);

                using (_cursorService.ShowWaitCursor())
                {
                    // porperly download and install update
                    try
                    {
                        // Download or install failures stop here; the outer catch covers the
                        // message dialog and the cursor scope.
                        await _updateManager.DownloadAndInstallUpdateAsync(e.UpdateInfo);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("_updateManager_UpdateAvailable")
                              .WithMessage("error while downloading and installing update")
                              .WithException(ex)
                              .Log();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error("_updateManager_UpdateAvailable")
                      .WithMessage("error trying to download and install update")
                      .WithException(exception)
                      .Log();
            }
        }


        /// <summary>
        /// True whenever _updateStep differs from UpdateStep.None.
        /// </summary>
        private bool IsCheckingUpdate
        {
            get
            {
                return _updateStep != UpdateStep.None;
            }
        }

        /// <summary>
        /// Enabled only when the user settings hold a CGU value that is neither null nor empty; the
        /// setting is read again each time can-execute is evaluated.
        /// </summary>
        public ICommand LicenseTermsCommand
        {
            get
            {
                return _licenseTermsCommand ?? (_licenseTermsCommand = new DelegateCommand(LicenseTermsAction, CanOpenLicenceTermsUrl));
            }
        }


        /// <summary>
        /// Opens the CGU URL; if neither launch attempt succeeds, the false result is ignored and
        /// nothing is shown.
        /// </summary>
        void LicenseTermsAction()
        {
            this.TryOpenUrl(_settingsProvider.GetSettings<UserSettings>().CGU);
        }


        private bool CanOpenLicenceTermsUrl()
        {
            return !_settingsProvider.GetSettings<UserSettings>().CGU.IsNullOrEmpty();
        }



        /// <summary>
        /// Has no can-execute condition, so it is always available.
        /// </summary>
        public ICommand DiagnosticCommand
        {
            get { return _diagnosticCommand ?? (_diagnosticCommand = new AsyncDelegateCommand(DiagnosticActionAsync)); }
        }

        /// <summary>
        /// Export failures are logged and shown in an error-type dialog titled with the diagnostic
        /// text.
        /// </summary>
        async Task DiagnosticActionAsync()
        {
            try
            {
                await _logExporter.PromptExportLogAsync();
            }
            catch (Exception e)
            {
                Logger.Error("DiagnosticActionAsync")
                      .WithException(e)
                      .WithMessage("Error during diagnostic export")
                      .Log();
                _dialogService.ShowMessage(Localization.Strings.DiagnosticError, Localization.Strings.DiagnosticText,
                    MessageDialogType.Error);
            }
        }

        /// <summary>
        /// Getter-only and never assigned in this class, so it returns null here.
        /// </summary>
        public override string WindowAutomationId { get; }

        #endregion

    }
}
