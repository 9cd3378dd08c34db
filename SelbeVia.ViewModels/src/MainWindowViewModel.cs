/*
 * Drives a four-step signing wizard: authentication code, documents, certificate, then signature.
 * The constructor builds the fixed page list and wires the Cancel, Next and Previous commands to
 * page flags. InitializeAsync runs the start-up checks and returns false when the app cannot go
 * on. Navigation always goes through the CurrentPage setter, which keeps each page's IsCurrentPage
 * flag in step and raises change notifications for every property derived from the page index.
 * JobInProgress is set for the length of a Next transition, so the Next and Previous commands stay
 * disabled while a page validates and loads.
 */
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Update;
using ZenvoTro.Mvvm;
using NString;
using SelbeVia.Business.Services;
using SelbeVia.Business.Settings;
using SelbeVia.Communication;
using SelbeVia.Core.Exceptions;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using SelbeVia.Localization;
using SelbeVia.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelbeVia.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled once by CreatePages in the constructor and never replaced, so indexes 0 to 3 stay
        /// tied to the same four page view models.
        /// </summary>
        private ReadOnlyCollection<WizardPageViewModelBase> _pages;
        /// <summary>
        /// Read directly by LoadAsync but written only through the CurrentPage setter, so the
        /// IsCurrentPage flags stay consistent.
        /// </summary>
        private WizardPageViewModelBase _currentPage;

        private readonly ILogger _logger;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IDocumentsSigningProvider _documentsSigningProvider;
        private readonly IDispatcherService _dispatcherService;
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly IRegistrationService _registrationService;
        private readonly IDialogService _dialogService;
        private readonly INetworkAppSettingsChangeNotifier _networkAppSettingsChangeNotifier;
        private readonly IApplication _application;
        private readonly IUpdateManager _updateManager;
        private readonly IProxyAuthenticator _proxyAuthenticator;
        private readonly AboutDialogViewModel _aboutDialogViewModel;
        private readonly SettingsDialogViewModel _settingsDialogViewModel;
        private readonly SignatureCodePageViewModel _signatureCodePageViewModel;
        private readonly DocumentsPageViewModel _documentsPageViewModel;
        private readonly CertificatePageViewModel _certificatePageViewModel;
        private readonly SignaturePageViewModel _signaturePageViewModel;

        public MainWindowViewModel(ILoggerFactory loggerFactory, IAppInfoProvider appInfoProvider,
            ISettingsProvider settingsProvider, IDocumentsSigningProvider documentsSigningProvider,
            IDispatcherService dispatcherService, ISigningCommunicationService signingCommunicationService,
            IRegistrationService registrationService, IDialogService dialogService,
            INetworkAppSettingsChangeNotifier networkAppSettingsChangeNotifier, IApplication application,
            IUpdateManager updateManager, AboutDialogViewModel aboutDialogViewModel,
            SettingsDialogViewModel settingsDialogViewModel, SignatureCodePageViewModel signatureCodePageViewModel,
            DocumentsPageViewModel documentsPageViewModel, CertificatePageViewModel certificatePageViewModel,
            SignaturePageViewModel signaturePageViewModel, IProxyAuthenticator proxyAuthenticator)
        {
            this._logger = loggerFactory.CreateLogger<MainWindowViewModel>();
            this._appInfoProvider = appInfoProvider;
            this._settingsProvider = settingsProvider;
            this._documentsSigningProvider = documentsSigningProvider;
            this._dispatcherService = dispatcherService;
            this._signingCommunicationService = signingCommunicationService;
            this._registrationService = registrationService;
            this._dialogService = dialogService;
            this._networkAppSettingsChangeNotifier = networkAppSettingsChangeNotifier;
            this._application = application;
            this._updateManager = updateManager;
            this._aboutDialogViewModel = aboutDialogViewModel;
            this._settingsDialogViewModel = settingsDialogViewModel;
            this._signatureCodePageViewModel = signatureCodePageViewModel;
            this._documentsPageViewModel = documentsPageViewModel;
            this._certificatePageViewModel = certificatePageViewModel;
            this._signaturePageViewModel = signaturePageViewModel;
            this._proxyAuthenticator = proxyAuthenticator;

            _pages = null;
            // Pages must exist before the lines below, because they index Pages[0] to Pages[3] and
            // would throw on a shorter list.
            CreatePages();

            // A documents load error sends the user back to the first page, as handled in
            // _documentsPageViewModel_ErrorLoadingDocuments.
            _documentsPageViewModel.ErrorLoadingDocuments += _documentsPageViewModel_ErrorLoadingDocuments;

            // Assigning through the setter marks the first page as current and raises the derived
            // property notifications.
            CurrentPage = Pages[0];

            // The watcher lists only pages 1 to 3 because CanCancelPage rules out page 0 anyway.
            CancelCommand = new AsyncDelegateCommand(
                CancelOrderAsync,
                () => CanCancelPage,
                ObservableWatcher.WithObject(Pages[1], "CanCancel")
                    .WithObject(Pages[2], "CanCancel")
                    .WithObject(Pages[3], "CanCancel")
                    .Build(_dispatcherService));

            // The watched properties match what CanMoveToNextPage reads: each page's CanMoveNext
            // plus this view model's JobInProgress.
            NextCommand = new AsyncDelegateCommand(
                MoveToNextPageAsync,
                () => CanMoveToNextPage,
                ObservableWatcher.WithObject(Pages[0], "CanMoveNext")
                    .WithObject(Pages[1], "CanMoveNext")
                    .WithObject(Pages[2], "CanMoveNext")
                    .WithObject(Pages[3], "CanMoveNext")
                    .WithObject(this, "JobInProgress")
                    .Build(_dispatcherService));

            // CanMoveToPreviousPage depends only on the page index and JobInProgress, so those two
            // properties are the ones watched.
            PreviousCommand = new AsyncDelegateCommand(
                MoveToPreviousPageAsync,
                () => CanMoveToPreviousPage,
                ObservableWatcher.WithObject(this, "JobInProgress", "CurrentPage")
                    .Build(_dispatcherService));

            // Keeps UserName, and through it the window title, in step with the registration
            // result.
            _registrationService.UserRegistered += OnUserRegistered;
        }

        /// <summary>
        /// Loads whatever page is current; right after construction that is the first page.
        /// Failures are logged and not rethrown, so the caller never sees an exception from here.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                await _currentPage.LoadAsync();
            }
            catch (Exception ex)
            {
                _logger.Error("LoadAsync")
                    .WithMessage($"error trying to load {nameof(MainWindowViewModel)}")
                    .WithException(ex)
                    .Log();
            }
        }

        /// <summary>
        /// Initializes the application (checks for updates, ...).
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            // Steps run in this order: notify network settings, check the server, hook the proxy
            // handler, register, check for updates, then save settings. Only an unreachable server
            // or an unknown application code stops the sequence and returns false.
            await _networkAppSettingsChangeNotifier.RaiseChangedAsync(this);

            bool isServerReachable = await _signingCommunicationService.CheckConnectionAsync();
            if (!isServerReachable)
            {
                _dialogService.ShowMessage(Strings.ConnectionDiagnosticText, Strings.ErrorDialogTitle, image: MessageDialogType.Error);
                return false;
            }

            // Removing the handler before adding it keeps a single subscription if InitializeAsync
            // runs more than once.
            _proxyAuthenticator.NewProxyCredentialsNeeded -= _proxyAuthenticator_NewProxyCredentialsNeeded;
            _proxyAuthenticator.NewProxyCredentialsNeeded += _proxyAuthenticator_NewProxyCredentialsNeeded;

            SignSettings signSettings = _settingsProvider.GetSettings<SignSettings>();
            try
            {
                string applicationCode = signSettings.ApplicationCode;
                // Only UnknownApplicationCodeException is caught here; any other exception from
                // registration propagates out of InitializeAsync.
                await _registrationService.RegisterUserAsync(applicationCode);
            }
            catch (UnknownApplicationCodeException ex)
            {
                _logger.Error($"Unknown application code: {ex.ApplicationCode}").Log();
                _dialogService.ShowMessage(Strings.UnknownApplicationCode, Strings.IdentificationDialogTitle,
                    image: MessageDialogType.Error);
                return false;
            }

            try
            {
                // An update check failure is logged and start-up continues, so the app still runs
                // without the update service.
                await CheckUpdateAsync();
            }
            catch (Exception ex)
            {
                _logger.Error(nameof(InitializeAsync))
                    .WithException(ex)
                    .WithMessage("Error when checking the update")
                    .Log();
            }

            await InitializeSettings();

            return true;
        }

        /// <summary>
        /// Only tells the user that proxy settings need changing; the event arguments are not used.
        /// </summary>
        private void _proxyAuthenticator_NewProxyCredentialsNeeded(object sender, NewProxyCredentialsNeededEventArgs e)
        {
            _dialogService.ShowMessage(Strings.ProxySettingsNeededToChangeMessage);
        }

        private async Task CheckUpdateAsync()
        {
            // The handler is attached only while the check runs and detached in finally, so an
            // UpdateAvailable raised at any other time is not handled here.
            _updateManager.UpdateAvailable += UpdateManager_UpdateAvailable;
            try
            {
                await _updateManager.CheckUpdateAsync();
            }
            finally
            {
                _updateManager.UpdateAvailable -= UpdateManager_UpdateAvailable;
            }
        }

        /// <summary>
        /// An async void handler cannot pass exceptions back to the update manager, so install
        /// errors are caught and logged here. The informational message is shown before the
        /// download starts.
        /// </summary>
        private async void UpdateManager_UpdateAvailable(object sender, UpdateAvailableEventArgs e)
        {
            _dialogService.ShowMessage(Strings.CheckUpdate_Maj, Strings.UpdateTitle, image: MessageDialogType.Information);
            try
            {
                await _updateManager.DownloadAndInstallUpdateAsync(e.UpdateInfo);
            }
            catch (Exception ex)
            {
                _logger.Error(nameof(UpdateManager_UpdateAvailable)).WithException(ex).WithMessage("Error when installing the update").Log();
            }
        }

        public event EventHandler RequestClose;

        #region Properties

        private string _userName;
        /// <summary>
        /// Setting the name also refreshes TitleWithStatus, which includes it.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                Set(ref _userName, value);
                OnPropertyChanged(nameof(TitleWithStatus));
            }
        }

        private string _userImagePath;
        public string UserImagePath
        {
            get { return _userImagePath; }
            set { Set(ref _userImagePath, value); }
        }

        private bool _jobInProgress;
        /// <summary>
        /// CurrentStep depends on this flag, so its notifications are raised here as well.
        /// CurrentStepProgress is also notified.
        /// </summary>
        public bool JobInProgress
        {
            get { return _jobInProgress; }
            set
            {
                Set(ref _jobInProgress, value);
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(CurrentStepProgress));
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        public WizardPageViewModelBase CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                // Assigning the same page again does nothing, so no notifications are raised.
                if (value == _currentPage)
                    return;

                if (_currentPage != null)
                {
                    _currentPage.IsCurrentPage = false;
                }

                _currentPage = value;

                if (_currentPage != null)
                {
                    _currentPage.IsCurrentPage = true;
                }

                OnPropertyChanged(); // Raise for CurrentPage itself.
                OnPropertyChanged(nameof(IsOnLastPage));
                OnPropertyChanged(nameof(NextButtonText));
                OnPropertyChanged(nameof(TitleWithStatus));
                OnPropertyChanged(nameof(CurrentPageIndex));
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(CurrentStepProgress));
            }
        }
        #endregion

        /// <summary>
        /// With four pages this is true only at index 3.
        /// </summary>
        public bool IsOnLastPage
        {
            get
            {
                return CurrentPageIndex == Pages.Count - 1;
            }
        }

        public ReadOnlyCollection<WizardPageViewModelBase> Pages
        {
            get { return _pages; }
        }
        public string Title => _appInfoProvider.DisplayName ?? "";

        public string AppDisplayName => _appInfoProvider.DisplayName;

        /// <summary>
        /// Joins the parts with " - "; for example "App - Jane - Documents". Title falls back to an
        /// empty string when DisplayName is null.
        /// </summary>
        public string TitleWithStatus => Title + " - " + UserName + " - " + CurrentPage.DisplayName;

        public bool HasFolderId
        {
            get
            {
                // Hidden on the first page even when a folder id exists, because the id only
                // applies once the user is past authentication.
                return !string.IsNullOrEmpty(_documentsSigningProvider.FolderId) && CurrentPageIndex > 0;
            }
        }

        public string FolderId
        {
            get { return _documentsSigningProvider.FolderId; }
        }

        public string NextButtonText => CurrentPage.NextButtonText;

        public int CurrentPageIndex
        {
            get
            {
                // -1 with no current page, so IsOnLastPage is false and CurrentStep becomes 0.
                if (CurrentPage == null)
                    return -1;

                return Pages.IndexOf(CurrentPage);
            }
        }

        public int CurrentStep
        {
            get
            {
                // Counts five steps, where the fifth means the signature is finished. On the last
                // page (index 3) with no job running it returns 5; while a job runs there it
                // returns 4. On the first page it returns 1.
                if (IsOnLastPage && !JobInProgress)
                    return CurrentPageIndex + 2;
                else
                    return CurrentPageIndex + 1;
            }
        }

        public int CurrentStepProgress
        {
            get
            {
                // Goes in steps of 33 per page: index 0 gives 0, index 2 gives 66, index 3 gives
                // 99. A null page gives -33.
                return CurrentPageIndex * 33;
            }
        }

        public string AuthenticationStepLabel => Strings.AuthenticationStepLabel;

        public string DocumentsStepLabel => Strings.DocumentsStepLabel;

        public string CertificatesStepLabel => Strings.CertificatesStepLabel;

        public string SignatureStepLabel => Strings.SignatureStepLabel;

        private void CreatePages()
        {
            // The order here sets the wizard order, and the command watchers and IsOnLastPage rely
            // on it.
            var list = new List<WizardPageViewModelBase>()
            {
                _signatureCodePageViewModel,
                _documentsPageViewModel,
                _certificatePageViewModel,
                _signaturePageViewModel
            };

            _pages = new ReadOnlyCollection<WizardPageViewModelBase>(list);
        }

        private void _documentsPageViewModel_ErrorLoadingDocuments(object sender, string errorMessage)
        {
            // The same message is logged, and after the return to the first page it is shown to
            // the user.
            _logger.Error("_documentsPageViewModel_ErrorLoadingDocuments").WithMessage(errorMessage).Log();
            CurrentPage = Pages[0];
            _dialogService.ShowMessage(errorMessage, Strings.ErrorDialogTitle, image: MessageDialogType.Error);
        }

        private bool TryOpenUrl(string url)
        {
            try
            {
                // open the URL using the default registered browser in Windows
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return true;
            }
            catch (Exception)
            {
                // do nothing
            }
            try
            {
                // Encapsulate the URL in Double Quotes to escape it
                string quotedUrl = "\"" + url?.Replace("\"", "%22") + "\"";
                // open in IE always
                Process.Start("IExplore.exe", quotedUrl);
                return true;
            }
            catch
            {
                // nothing to do
            }

            // fail
            return false;
        }

        #region Commands

        private async Task ResetAsync(bool forceReset = false)
        {
            // The current page is cancelled first so it can stop its own work before any quit.
            CurrentPage.Cancel();

            // The app quits on a forced reset or when the user is not on the last page. Cancelling
            // from the last page leaves the app open.
            if (forceReset || !Pages[Pages.Count - 1].IsCurrentPage)
            {
                _application.Quit();
            }

            RefreshControls();
        }

        private async Task InitializeSettings()
        {
            SignSettings signSettings = _settingsProvider.GetSettings<SignSettings>();
            // Only a missing path is filled in; the settings are saved even when nothing changed.
            if (signSettings.TemporaryFolderPath == null)
            {
                signSettings.TemporaryFolderPath = _appInfoProvider.GetUserAppDataPath();
            }

            await _settingsProvider.SaveAsync();
        }

        /// <summary>
        /// FolderId comes from the signing provider and raises no notifications of its own, so
        /// callers refresh the bindings after the folder may have changed.
        /// </summary>
        internal void RefreshControls()
        {
            OnPropertyChanged(nameof(FolderId));
            OnPropertyChanged(nameof(HasFolderId));
        }

        /// <summary>
        /// Gets CancelCommand.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        private bool CanCancelPage
        {
            get
            {
                // The first page can never be cancelled, whatever its own CanCancel says.
                return !Pages[0].IsCurrentPage
                    && CurrentPage != null
                    && CurrentPage.CanCancel;
            }
        }

        private async Task CancelOrderAsync()
        {
            // Yes is the default button, and closing the dialog counts as No, so only an explicit
            // Yes resets.
            MessageDialogResult result = _dialogService.ShowMessage(Strings.SignCancelDescription, Strings.SignCancelTitle,
                image: MessageDialogType.Warning, button: MessageDialogButton.YesNo,
                defaultResult: MessageDialogResult.Yes, cancelResult: MessageDialogResult.No);
            if (result == MessageDialogResult.Yes)
            {
                await ResetAsync();
            }
        }

        /// <summary>
        /// Gets NextCommand.
        /// </summary>
        public ICommand NextCommand { get; set; }

        private bool CanMoveToNextPage
        {
            get { return CurrentPage != null && CurrentPage.CanMoveNext && !JobInProgress; }
        }

        public async Task MoveToNextPageAsync()
        {
            try
            {
                // Checked again here because the method is public and can be called without going
                // through the command's CanExecute.
                if (!CanMoveToNextPage)
                    return;

                // Set before validation, so Next and Previous are disabled for the whole
                // transition; finally always clears it.
                JobInProgress = true;

                _logger.Info("MoveToNextPageAsync").WithMessage($"Beginning to move to next page - current page is {CurrentPage.DisplayName}").Log();

                // When validation fails, the user stays on the same page and nothing is logged.
                if (await CurrentPage.IsValidAsync())
                {
                    if (CurrentPageIndex < Pages.Count - 1)
                    {
                        // The setter changes the page before LoadAsync, so the new page already
                        // has IsCurrentPage set while it loads.
                        CurrentPage = Pages[CurrentPageIndex + 1];
                        await CurrentPage.LoadAsync();

                        _logger.Info("MoveToNextPageAsync").WithMessage($"Has finished to move to next page - current page is {CurrentPage.DisplayName}").Log();
                    }
                    else // We are on the last page so force the exit of the app
                    {
                        // Next on the last page ends the application instead of moving.
                        _application.Quit();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("MoveToNextPageAsync").WithException(ex).WithMessage("error trying to move to next page").Log();
            }
            finally
            {
                JobInProgress = false;
            }
        }

        /// <summary>
        /// Unlike the error handler, this does not cancel the page being left; it also refreshes
        /// the folder bindings.
        /// </summary>
        public void GoBackToFirstPage()
        {
            CurrentPage = Pages[0];
            RefreshControls();
        }

        /// <summary>
        /// Gets PreviousCommand.
        /// </summary>
        public ICommand PreviousCommand { get; set; }

        private bool CanMoveToPreviousPage
        {
            // With four pages this is true only at index 2, so the certificate page can go back to
            // documents. The authentication and signature pages cannot go back.
            get { return CurrentPageIndex > 1 && CurrentPageIndex != Pages.Count - 1 && !JobInProgress; }
        }

        private async Task MoveToPreviousPageAsync()
        {
            _logger.Info("MoveToPreviousPageAsync").WithMessage($"Moving to previous page - current page = {CurrentPage.DisplayName}").Log();

            if (CanMoveToPreviousPage)
            {
                // The page being left is cancelled before the switch, and the previous page is
                // then loaded again.
                CurrentPage.Cancel();

                CurrentPage = Pages[CurrentPageIndex - 1];
                await CurrentPage.LoadAsync();
            }

            // Logged even when nothing moved, and the page name is then still the current one.
            _logger.Info("MoveToPreviousPageAsync").WithMessage($"Has finished Moving to previous page - current page = {CurrentPage.DisplayName}").Log();
        }
        #endregion

        #region Settings command

        private bool CanChangeProxySettings()
        {
            // disable settings command if server is not configured because user won't be able to edit proxy settings
            bool isServerConfigured = !string.IsNullOrEmpty(_settingsProvider.GetSettings<ServerSettings>().ServerUrl);
            return isServerConfigured;
        }

        private ICommand _settingsCommand;
        public ICommand SettingsCommand
        {
            // Created on first access and reused after that. CanChangeProxySettings reads the
            // server URL each time the command is asked whether it can run.
            get { return _settingsCommand ?? (_settingsCommand = new DelegateCommand(SettingsAction, CanChangeProxySettings)); }
        }

        private void SettingsAction()
        {
            // The same dialog view model instance is reused each time the dialog opens.
            _dialogService.ShowDialog(_settingsDialogViewModel, lazyLoad: true);
        }
        #endregion

        #region SupportCommand

        private ICommand _supportCommand;
        public ICommand SupportCommand
        {
            // Enabled only while a support URL is configured, as checked by CanOpenSupportUrl.
            get { return _supportCommand ?? (_supportCommand = new DelegateCommand(SupportAction, CanOpenSupportUrl)); }
        }

        private void SupportAction()
        {
            // Whether the URL opened is not reported to the user.
            TryOpenUrl(_settingsProvider.GetSettings<UserSettings>().Support);
        }

        private bool CanOpenSupportUrl()
        {
            bool isSupportSet = !_settingsProvider.GetSettings<UserSettings>().Support.IsNullOrEmpty();
            return isSupportSet;
        }
        #endregion

        #region AboutCommand

        private ICommand _aboutCommand;
        public ICommand AboutCommand
        {
            get { return _aboutCommand ?? (_aboutCommand = new DelegateCommand(AboutAction)); }
        }

        private void AboutAction()
        {
            _dialogService.ShowDialog(_aboutDialogViewModel, lazyLoad: true);
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Reads the name from the stored user settings, not from the event arguments. The UserName
        /// setter then refreshes TitleWithStatus.
        /// </summary>
        private void OnUserRegistered(object sender, EventArgs e)
        {
            var settings = _settingsProvider.GetSettings<UserSettings>();
            UserName = settings.Name;
        }
        #endregion
    }
}
