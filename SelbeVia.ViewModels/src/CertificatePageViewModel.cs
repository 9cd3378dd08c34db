/*
 * Drives the wizard page where the user picks a signing certificate from the current user's
 * personal store. Loading fills Certificates with one CertificatViewModel per compatible
 * certificate, preselecting the one whose thumbprint the documents signing provider already holds,
 * or the only one listed. Each change of selection goes back to that provider through
 * SelectedCertificate, which also decides CanMoveNext. Validation refuses to go on while the
 * temporary signing folder is in use, and Cancel drops the selection and the list and starts
 * removing temporary documents.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Input;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using SelbeVia.Business.Services;
using SelbeVia.Localization;
using SelbeVia.ViewModels.Services;

namespace SelbeVia.ViewModels
{
    public class CertificatePageViewModel : WizardPageViewModelBase
    {
        private readonly IDocumentsSigningProvider _documentsSigningProvider;
        private readonly IDialogService _dialogService;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ICertificatesService _certificatesService;
        private readonly ViewModelFactory _viewModelFactory;
        private readonly ISettingsProvider _settingsProvider;
        private readonly ICertificateSelectionUI _certificateSelectionUi;
        private ICommand _displayCertificateCommand;
        public ObservableCollection<CertificatViewModel> _certificates;
        private CertificatViewModel _selectedCertificate;
        private ICommand _refreshCertificatesCommand;
        private ILogger _logger { get; set; }

        public CertificatePageViewModel(ILoggerFactory loggerFactory, IDocumentsSigningProvider documentsSigningProvider,
            IDialogService dialogService, IFileSystemProvider fileSystemProvider, ICertificatesService certificatesService, ViewModelFactory viewModelFactory,
            ISettingsProvider settingsProvider, ICertificateSelectionUI certificateSelectionUi)
            : base(documentsSigningProvider, loggerFactory)
        {
            _documentsSigningProvider = documentsSigningProvider;
            _dialogService = dialogService;
            _fileSystemProvider = fileSystemProvider;
            _certificatesService = certificatesService;
            _viewModelFactory = viewModelFactory;
            _settingsProvider = settingsProvider;
            _certificateSelectionUi = certificateSelectionUi;
            // Assigned through the property so that bindings are notified; later loads clear and
            // refill this same instance rather than replacing it.
            Certificates = new ObservableCollection<CertificatViewModel>();
            _logger = loggerFactory.CreateLogger<CertificatePageViewModel>();
        }

        /// <summary>
        /// Created on first read and cached, so bindings get the same command instance each time.
        /// </summary>
        public ICommand DisplayCertificateCommand =>
            _displayCertificateCommand ??
            (_displayCertificateCommand = new DelegateCommand<CertificatViewModel>(DisplayCertificateAction));

        /// <summary>
        /// The row view model holds only display strings, so the certificate is loaded again from
        /// the user store by its thumbprint before the selection UI displays it.
        /// </summary>
        private void DisplayCertificateAction(CertificatViewModel certificatViewModel)
        {
            var cert = _certificatesService.LoadUserCertificateFromStore(certificatViewModel.CertificateThumprint);
            _certificateSelectionUi.DisplayCertificate(cert);
        }

        public ICommand RefreshCertificatesCommand =>
            _refreshCertificatesCommand ??
            (_refreshCertificatesCommand = new DelegateCommand(RefreshCertificatesAction));

        private void RefreshCertificatesAction()
        {
            LoadCertificatesFromStore();
            // IsCertificatesEmpty is computed from the collection and raises no notification of
            // its own, so it is raised here after reloading.
            OnPropertyChanged(nameof(IsCertificatesEmpty));
        }

        internal override Task LoadAsync()
        {
            // Loading runs synchronously, and the returned task is already complete.
            LoadCertificatesFromStore();
            return Task.CompletedTask;
        }

        internal override async Task<bool> IsValidAsync()
        {
            _logger.Info().WithMessage("validating CertificatePageViewModel").Log();

            // A folder in use blocks this step: the user is asked to close the documents, and base
            // validation is skipped.
            if (await AreDocumentsInUseAsync())
            {
                _dialogService.ShowMessage(Strings.CloseDocumentsMessage);
                return false;
            }

            return await base.IsValidAsync();
        }

        internal override void Cancel()
        {
            // Clears the field directly rather than through the setter, so the provider's
            // certificate is not changed and no CanMoveNext notification is raised.
            _selectedCertificate = null;
            Certificates.Clear();
            // The returned task is not awaited, so Cancel returns before the removal finishes.
            _documentsSigningProvider.TryRemoveTemporaryDocumentsAsync();
        }

        private async Task<bool> AreDocumentsInUseAsync()
        {
            // The provider derives the sign folder path from TemporaryFolderPath in SignSettings,
            // and the folder object then reports whether it is in use.
            var signFolderPath =
                await _documentsSigningProvider.GetSignFolderPathAsync(
                    this._settingsProvider.GetSettings<SignSettings>().TemporaryFolderPath);
            var folder = await this._fileSystemProvider.GetFolderAsync(signFolderPath);
            return await folder.IsInUseAsync();
        }

        private void LoadCertificatesFromStore()
        {
            try
            {
                // StoreName.My with CurrentUser is the current user's personal certificate store;
                // the service decides which certificates count as compatible.
                var certs = _certificatesService
                    .GetCompatibleCertificates(StoreName.My, StoreLocation.CurrentUser);

                // Clearing happens after the query, so a failing query leaves the old list in
                // place; a failure during the loop leaves a partial list, because exceptions are
                // only logged.
                Certificates.Clear();
                foreach (var certificate in certs.Select(certDetails => _viewModelFactory.Create(() => new CertificatViewModel(certDetails))))
                {
                    // The comparison is ordinal and case-sensitive. A match reselects the
                    // certificate the provider already uses, for example after a refresh, and the
                    // setter pushes it back to the provider.
                    if (String.Equals(_documentsSigningProvider.CertificateThumbprint, certificate.CertificateThumprint))
                    {
                        SelectedCertificate = certificate;
                    }
                    Certificates.Add(certificate);
                }

                // A single certificate is selected even without a thumbprint match, so with one
                // certificate and no earlier choice the user can move on at once.
                if (Certificates.Count == 1)
                {
                    SelectedCertificate = Certificates[0];
                }
            }
            catch (Exception e)
            {
                _logger.Error().WithException(e).WithMessage("Cannot load certificates from store!").Log();
            }
        }

        public override string DisplayName => Strings.CertificatePageTitle;

        public override string IconName => "\uEA3A";

        public override string Description => Strings.CertificatePageDescription;

        public override string NextButtonText => Strings.MainWindowWizardSignButtonText;

        /// <summary>
        /// Only a selection is needed here; whether the documents are in use is checked later in
        /// IsValidAsync.
        /// </summary>
        public override bool CanMoveNext => _selectedCertificate != null;

        public ObservableCollection<CertificatViewModel> Certificates
        {
            get => _certificates;
            set { _certificates = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Computed on each read; RefreshCertificatesAction raises its notification.
        /// </summary>
        public bool IsCertificatesEmpty => Certificates.Count == 0;

        public CertificatViewModel SelectedCertificate
        {
            get => _selectedCertificate;
            set
            {
                // The provider is updated only when Set reports a change to a non-null row;
                // assigning null or the same row leaves the provider's certificate as it was.
                if (Set(ref _selectedCertificate, value) && _selectedCertificate != null)
                {
                    _documentsSigningProvider.ChangeCertificate(_selectedCertificate.DistinguishedName, _selectedCertificate.PublicKey, _selectedCertificate.CertificateThumprint);
                }
                // Raised on every assignment, including unchanged ones, because CanMoveNext is
                // derived from the field.
                OnPropertyChanged(nameof(CanMoveNext));
            }
        }

        public string EmptyCertificatesLabel => Strings.EmptyCertificatesLabel;

        public string EmptyCertificatesCaption => Strings.EmptyCertificatesCaption;
    }
}
