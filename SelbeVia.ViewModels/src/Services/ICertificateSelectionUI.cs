/*
 * Declares a UI contract for displaying a single X509Certificate2.
 */
namespace SelbeVia.ViewModels.Services
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICertificateSelectionUI
    {
        void DisplayCertificate(X509Certificate2 certificate);
    }
}
