/*
 * Exposes a certificate's details to a dialog as read-only strings and a flag, each read forwarded
 * to the wrapped CertDetails at access time; it shows more than the list row view model, adding
 * private key presence, algorithm and validity dates.
 */
using ZenvoTro.Mvvm;
using SelbeVia.Business.Certificat;

namespace SelbeVia.ViewModels
{
    public class CertificateDetailsViewModel : DialogViewModelBase
    {
        private readonly CertDetails _certDetails;

        public CertificateDetailsViewModel(CertDetails certDetails)
        {
            _certDetails = certDetails;
        }

        public string DistinguishedName => _certDetails.DistinguishedName;
        public string PublicKey => _certDetails.PublicKey;
        public string IssuerDistinguishedName => _certDetails.Issuer;
        public string Name => _certDetails.Name;
        public string SerialNumber => _certDetails.SerialNumber;
        public string CertificateThumprint => _certDetails.CertificateThumprint;
        public bool HasPrivateKey => _certDetails.HasPrivateKey;
        public string Algorithm => _certDetails.Algorithm;
        public string ExpirationDate => _certDetails.ExpirationDate;

        public string EffectiveDate => _certDetails.EffectiveDate;
        /// <summary>
        /// The dialog window's automation id is this class's name.
        /// </summary>
        public override string WindowAutomationId => nameof(CertificateDetailsViewModel);

    }
}
