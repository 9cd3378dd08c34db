/*
 * Wraps a CertDetails as a read-only list row: each property reads the wrapped object on every
 * access, and none of them raises a change notification.
 */
using ZenvoTro.Mvvm;
using SelbeVia.Business.Certificat;

namespace SelbeVia.ViewModels
{
    public class CertificatViewModel : ViewModelBase
    {
        private readonly CertDetails _certDetails;

        public CertificatViewModel(CertDetails certDetails)
        {
            _certDetails = certDetails;
        }

        public string DistinguishedName => _certDetails.DistinguishedName;
        public string PublicKey => _certDetails.PublicKey;
        /// <summary>
        /// The underlying Issuer value is exposed under the name IssuerDistinguishedName.
        /// </summary>
        public string IssuerDistinguishedName => _certDetails.Issuer;
        public string Name => _certDetails.Name;
        public string SerialNumber => _certDetails.SerialNumber;
        public string CertificateThumprint => _certDetails.CertificateThumprint;
    }
}
