/*
 * Shows a certificate's details in a modal dialog. The certificate's fields are copied into a
 * CertDetails, which is wrapped in a details view model made through the view model factory. That
 * view model is given a title and a single OK button and is then handed to the dialog service.
 */
using System.Security.Cryptography.X509Certificates;
using SelbeVia.Business.Certificat;
using SelbeVia.Core.Utils;
using SelbeVia.Localization;
using SelbeVia.ViewModels;
using SelbeVia.ViewModels.Services;
using ZenvoTro.Mvvm;

namespace SelbeVia.App.Services
{
    /// <summary>
    /// Shows a certificate's details in the certificate-details dialog.
    /// </summary>
    public class CertificateSelectionUI : ICertificateSelectionUI
    {
        private readonly IDialogService _dialogService;
        private readonly ViewModelFactory _viewModelFactory;

        public CertificateSelectionUI(IDialogService dialogService, ViewModelFactory viewModelFactory)
        {
            _dialogService = dialogService;
            _viewModelFactory = viewModelFactory;
        }

        public void DisplayCertificate(X509Certificate2 certificate)
        {
            // PublicKey is left unset here. NotBefore and NotAfter are local times, turned into
            // text with the current culture's default format.
            var certDetails = new CertDetails
            {
                DistinguishedName = certificate.SubjectName.Name,
                HasPrivateKey = certificate.HasPrivateKey,
                Name = certificate.GetCommonName(),
                Issuer = certificate.IssuerName.Name,
                SerialNumber = certificate.SerialNumber,
                CertificateThumprint = certificate.Thumbprint,
                Algorithm = certificate.SignatureAlgorithm.FriendlyName,
                EffectiveDate = certificate.NotBefore.ToString(),
                ExpirationDate = certificate.NotAfter.ToString()
            };

            // The factory receives a constructor lambda and returns the view model. The title is
            // set afterwards from the certificate's common name.
            var viewModel = _viewModelFactory.Create(() => new CertificateDetailsViewModel(certDetails));
            viewModel.Title = certDetails.Name;
            // The single button is marked both default and cancel and carries a true result, so
            // the dialog has only one outcome.
            viewModel.RightButtons.Add(new DialogButton { DialogResult = true, IsDefault = true, IsCancel = true, Text = Strings.OkDialogButton });
            _dialogService.ShowDialog(viewModel);
        }
    }
}
