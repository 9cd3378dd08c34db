/*
 * Runs signings through a business-fixture container the way the wizard would. Documents are
 * added, a certificate is chosen by subject, public key and thumbprint, and SignAsync is awaited;
 * a null result means no error message. Each case then checks the last progress step and caption.
 * Local documents also check the signed copies in the sign folder, cancellation checks the collect
 * state on the server, and a mismatched certificate checks the error message returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelbeVia.Communication;
using SelbeVia.Core.Business;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using SelbeVia.Localization;
using Unity;
using Xunit;
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Tests.SelbeViaBusiness
{
    /// <summary>
    /// Signing runs as the wizard drives them, with a certificate of the user's personal store.
    /// </summary>
    public sealed class SigningTests : IClassFixture<BusinessFixture>
    {
        private readonly BusinessFixture _fixture;
        private readonly X509Certificate2 _certificate;

        public SigningTests(BusinessFixture fixture)
        {
            _fixture = fixture;
            _certificate = fixture.Certificate;
        }

        [Fact]
        public async Task SignsLocalDocumentsAndWritesTheSignedCopies()
        {
            var container = await _fixture.CreateContainerAsync();
            var provider = container.Resolve<IDocumentsSigningProvider>();
            // The source documents lie at the test root, outside the sign folder where the signed
            // copies are expected.
            var paths = new[] { "contract.txt", "annex.txt" }.Select(name => Path.Combine(_fixture.AppInfo.Root, name)).ToList();
            paths.ForEach(path => File.WriteAllText(path, "Text of " + Path.GetFileName(path)));
            paths.ForEach(path => provider.AddDocumentToSign(path));
            ChooseCertificate(provider, _certificate);

            Assert.Null(await provider.SignAsync(CancellationToken.None));

            // The sign folder is derived from the user data path, which the fixture also sets as
            // the temporary folder of shared containers.
            var signFolder = await provider.GetSignFolderPathAsync(_fixture.AppInfo.GetUserAppDataPath());
            foreach (var path in paths)
            {
                // Signed copies keep the source file name. Each is expected to hold the original
                // text followed by a signer line naming this fixture's certificate subject.
                var signed = File.ReadAllText(Path.Combine(signFolder, Path.GetFileName(path)));
                Assert.StartsWith("Text of " + Path.GetFileName(path), signed);
                Assert.Contains("Signer: CN=SelbeVia Test Signer", signed);
            }
            AssertLastStep(container, ProgressStep.Completed, Strings.SignCompleted);
        }

        [Fact]
        public async Task SignsTheDocumentsOfAFolder()
        {
            var container = await _fixture.CreateContainerAsync();
            var provider = await AddFolderDocumentsAsync(container);
            ChooseCertificate(provider, _certificate);

            Assert.Null(await provider.SignAsync(CancellationToken.None));

            AssertLastStep(container, ProgressStep.Completed, Strings.SignCompleted);
        }

        [Fact]
        public async Task CancelledRunCancelsTheCollect()
        {
            var container = await _fixture.CreateContainerAsync();
            var provider = container.Resolve<IDocumentsSigningProvider>();
            var path = Path.Combine(_fixture.AppInfo.Root, "cancelled.txt");
            File.WriteAllText(path, "Never signed");
            provider.AddDocumentToSign(path);
            ChooseCertificate(provider, _certificate);
            var progress = container.Resolve<ISignatureProgressProvider>();
            var cancellation = new CancellationTokenSource();
            // The handler cancels as soon as progress reaches the Signing step, so the run is cut
            // off after its collect was created.
            progress.OnProgressChanged += (s, e) =>
            {
                if (progress.ProgressStep == ProgressStep.Signing)
                {
                    cancellation.Cancel();
                }
            };

            // A cancelled run still returns null rather than an error message.
            Assert.Null(await provider.SignAsync(cancellation.Token));

            // The collect id is taken from the last request ending in /cancel. Splitting a path
            // that starts with '/' gives an empty first item, so index 3 holds the third path
            // segment.
            var collectId = _fixture.Requests.Last(r => r.EndsWith("/cancel")).Split('/')[3];
            var status = await container.Resolve<ISigningCommunicationService>().GetCollectStatusAsync(BusinessFixture.AppCode, PublicKeyOf(_certificate), collectId, CancellationToken.None);
            Assert.Equal(CollectStatus.Cancelled, status.Status);
            AssertLastStep(container, ProgressStep.Cancel, Strings.SignCanceled);
        }

        [Fact]
        public async Task RefusedSignatureGivesItsMessage()
        {
            var container = await _fixture.CreateContainerAsync();
            var provider = container.Resolve<IDocumentsSigningProvider>();
            var path = Path.Combine(_fixture.AppInfo.Root, "refused.txt");
            File.WriteAllText(path, "Signed by someone else");
            provider.AddDocumentToSign(path);
            // A throwaway certificate supplies the subject and public key, while the thumbprint is
            // the fixture's certificate. The key presented to the server therefore differs from
            // the certificate found by thumbprint.
            using (var otherKey = RSA.Create(2048))
            using (var other = new CertificateRequest("CN=Someone Else", otherKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                provider.ChangeCertificate(other.SubjectName.Name, PublicKeyOf(other), _certificate.Thumbprint);
            }

            Assert.Equal(Strings.CollectStatusErrorExceptionMessage, await provider.SignAsync(CancellationToken.None));

            AssertLastStep(container, ProgressStep.CompletedWithError, Strings.SignCompletedWithError);
        }

        /// <summary>
        /// Loads the documents of the sample folder as the documents page does.
        /// </summary>
        private static async Task<IDocumentsSigningProvider> AddFolderDocumentsAsync(IUnityContainer container)
        {
            var provider = container.Resolve<IDocumentsSigningProvider>();
            provider.FolderId = "demo-folder";
            // The documents come from the server for this folder. Each is expected to be
            // downloaded into the sign folder derived from the temporary folder setting.
            var documents = await container.Resolve<ISigningCommunicationService>().GetDocumentsToSignAsync(BusinessFixture.AppCode, provider.FolderId);
            var signFolder = await provider.GetSignFolderPathAsync(container.Resolve<ISettingsProvider>().GetSettings<SignSettings>().TemporaryFolderPath);
            foreach (var document in documents)
            {
                Assert.Equal(signFolder, Path.GetDirectoryName(document.FilePath));
                provider.AddDocumentToSign(document);
            }
            return provider;
        }

        private static void ChooseCertificate(IDocumentsSigningProvider provider, X509Certificate2 certificate)
        {
            provider.ChangeCertificate(certificate.SubjectName.Name, PublicKeyOf(certificate), certificate.Thumbprint);
        }

        /// <summary>
        /// The key sent is the certificate's DER export in base64, the same form as the fixture's
        /// PublicKey.
        /// </summary>
        private static string PublicKeyOf(X509Certificate2 certificate)
        {
            return Convert.ToBase64String(certificate.Export(X509ContentType.Cert));
        }

        /// <summary>
        /// Reads the progress provider singleton after the run, so only the final step and caption
        /// are checked.
        /// </summary>
        private static void AssertLastStep(IUnityContainer container, ProgressStep step, string caption)
        {
            var progress = container.Resolve<ISignatureProgressProvider>();
            Assert.Equal((step, caption), (progress.ProgressStep, progress.ProgressCaption));
        }
    }
}
