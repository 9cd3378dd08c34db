using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SelbeVia.Business.Certificat;

namespace SelbeVia.Business.Services
{
    /// <summary>
    /// Lists the certificates the user can sign with and signs with them.
    /// </summary>
    public interface ICertificatesService
    {
        /// <summary>
        /// Gets the certificate of the given thumbprint from the user's personal store.
        /// </summary>
        X509Certificate2 LoadUserCertificateFromStore(string userCertificateThumbprint);

        /// <summary>
        /// Signs the given base64 data (RSA, SHA-256, PKCS#1) with the private key of the given certificate and returns the base64 signature.
        /// </summary>
        Task<string> SignDigestAsync(string digestToSign, string userCertificateThumbprint, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the certificates of a store that can sign documents.
        /// </summary>
        IEnumerable<CertDetails> GetCompatibleCertificates(StoreName storeName, StoreLocation storeLocation);
    }
}
