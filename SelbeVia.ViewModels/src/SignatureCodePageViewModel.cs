/*
 * Implements the wizard page where the user enters a signature code and is only allowed to move on
 * once that code has been applied. Validation hands the code to the decoder and then asks the main
 * window view model to initialize. If the decoder rejects the code, the page shows an inline
 * error. Any other exception shows an error dialog instead. The main window view model is resolved
 * in LoadAsync and used by IsValidAsync, so the page must be loaded before it is validated. A
 * support command opens the support target read from user settings.
 */
using ZenvoTro.Core;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;
using SelbeVia.Business.Services;
using SelbeVia.Business.Settings;
using SelbeVia.Communication;
using SelbeVia.Core.Models;
using SelbeVia.Localization;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;

namespace SelbeVia.ViewModels
{
    public class SignatureCodePageViewModel : WizardPageViewModelBase
    {
        private readonly ILogger _logger;
        private readonly IDocumentsSigningProvider _documentsSigningProvider;
        /// <summary>
        /// The decoder consumes the entered code in IsValidAsync; only its
        /// InvalidSignatureCodeException is treated as a user input error.
        /// </summary>
        private readonly SignatureCodeDecoder _signatureCodeDecoder;
        /// <summary>
        /// Null until LoadAsync resolves it from the container; IsValidAsync dereferences it
        /// without a check.
        /// </summary>
        private MainWindowViewModel _mainWindowViewModel;
        private readonly IDialogService _dialogService;
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILauncher _launcher;

        private string _signatureCode;
        private readonly IUnityContainer _container;

        public override string DisplayName => Strings.FolderIdPageTitle;

        public override string IconName => "\xe965";

        public override string Description => Strings.SignatureCodeText;

        public override string NextButtonText => Strings.MainWindowWizardNextButtonText;

        /// <summary>
        /// documentsSigningProvider and loggerFactory are also passed to the base class, which
        /// creates its own logger from the same factory.
        /// </summary>
        public SignatureCodePageViewModel(IDocumentsSigningProvider documentsSigningProvider, SignatureCodeDecoder signatureCodeDecoder, IDialogService dialogService, ISigningCommunicationService signingCommunicationService, ISettingsProvider settingsProvider, ILoggerFactory loggerFactory, IUnityContainer container, ILauncher launcher) : base(documentsSigningProvider, loggerFactory)
        {
            _documentsSigningProvider = documentsSigningProvider;
            _signatureCodeDecoder = signatureCodeDecoder;
            _dialogService = dialogService;
            _signingCommunicationService = signingCommunicationService;
            _settingsProvider = settingsProvider;
            _container = container;
            _launcher = launcher;
            _logger = loggerFactory.CreateLogger<SignatureCodePageViewModel>();
        }

        [InjectionMethod]
        public override void OnAfterInjection()
        {
            base.OnAfterInjection();
        }

        /// <summary>
        /// Resolves the main window view model again on every load; unlike the base version it
        /// writes no loading log entry.
        /// </summary>
        internal override async Task LoadAsync()
        {
            _mainWindowViewModel = _container.Resolve<MainWindowViewModel>();
        }

        /// <summary>
        /// Assigning through the property rather than the field also raises the CanMoveNext change,
        /// so Next becomes disabled after clearing.
        /// </summary>
        internal override void Cancel()
        {
            //Reset the model here to ensure screen has been cleaned without loosing the navigation if cancel button is clicked
            SignatureCode = string.Empty;
        }

        /// <summary>
        /// Steps run in a fixed order: apply the code, initialize the main window, then run the
        /// base validation. The first failing step returns false and the rest are skipped. The
        /// inner catch only handles a rejected code and reports it inline. Every other exception,
        /// including one from InitializeAsync, reaches the outer catch and shows a dialog. The
        /// finally block clears the busy flag and refreshes controls on every exit path, including
        /// the early returns.
        /// </summary>
        internal override async Task<bool> IsValidAsync()
        {
            _logger.Info("IsValidAsync").WithMessage($"validating {nameof(SignatureCodePageViewModel)}").Log();
            _mainWindowViewModel.IsBusy = true;
            try
            {
                try
                {
                    await _signatureCodeDecoder.ConfigureWithSignatureCodeAsync(SignatureCode);

                }
                catch (InvalidSignatureCodeException ex)
                {
                    _logger.Error("IsValidAsync").WithMessage("invalid signature code").WithException(ex).Log();
                    IsInError = true;
                    return false;
                }

                // A false result returns without changing IsInError and without showing a dialog
                // here.
                if (!await _mainWindowViewModel.InitializeAsync())
                    return false;

                // The error flag is cleared only once both the decoder and the initialization have
                // succeeded.
                IsInError = false;
                return await base.IsValidAsync();
            }
            catch (Exception ex)
            {
                _logger.Error("IsValidAsync").WithException(ex).WithMessage("Error when validating signatureCode page").Log();
                _dialogService.ShowMessage(Strings.ErrorValidatingSignatureCode, Strings.ErrorDialogTitle, MessageDialogType.Error);
                return false;
            }
            finally
            {
                _mainWindowViewModel.IsBusy = false;
                _mainWindowViewModel.RefreshControls();
            }
        }

        public string SignatureCode
        {
            get => _signatureCode;
            // CanMoveNext is computed from SignatureCode, so its change is raised on every
            // assignment.
            set { Set(ref _signatureCode, value); OnPropertyChanged(nameof(CanMoveNext)); }
        }

        private bool isInError;

        /// <summary>
        /// IsInError property reserved for incorrect signatureCode
        /// </summary>
        public bool IsInError
        {
            get => isInError;
            set { Set(ref isInError, value); OnPropertyChanged(nameof(IsInError)); }
        }

        /// <summary>
        /// Null or empty disables Next; a whitespace-only code still enables it and is left to the
        /// decoder to reject.
        /// </summary>
        public override bool CanMoveNext => !string.IsNullOrEmpty(SignatureCode);

        public string IncorrectCodeFirstPartText => Strings.IncorrectCodeFirstPartText;

        public string IncorrectCodeSecondPartText => Strings.IncorrectCodeSecondPartText;

        public string SignatureCodeLabel => Strings.SignatureCodeLabel;

        public string SignatureCodeTooltipText => Strings.SignatureCodeTooltipText;

        private ICommand _supportCommand;
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public ICommand SupportCommand => _supportCommand ?? (_supportCommand = new DelegateCommand(SupportAction));

        private void SupportAction()
        {
            try
            {
                // Settings are read on each invocation. Any exception from reading them or from
                // launching is caught, logged and reported in a dialog, so the command never
                // throws.
                _launcher.Run(_settingsProvider.GetSettings<UserSettings>().Support);
            }
            catch (Exception ex)
            {
                _logger.Error(nameof(SupportAction)).WithException(ex).WithMessage("Can't open support URL").Log();
                _dialogService.ShowMessage(Strings.UrlSupportErrorText, Strings.ErrorDialogTitle, MessageDialogType.Error);
            }
        }
    }
}
