using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelbeVia.Business.Certificat;
using SelbeVia.Core.Business;
using SelbeVia.Localization;
using SelbeVia.ViewModels;
using Xunit;
using ZenvoTro.Mvvm;

namespace SelbeVia.Tests.ViewModels
{
    /// <summary>
    /// The wizard: signature code, documents, certificate and signature.
    /// </summary>
    public class WizardTests : ViewModelTestsBase
    {
        public WizardTests(ViewModelsFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public async Task SignsTheDocumentsOfTheCodesFolder()
        {
            var main = await EnterCodeAsync("demo-folder");

            Assert.Equal(new[] { "agreement.txt" }, ((DocumentsPageViewModel)main.CurrentPage).Files.Select(f => f.FileName));
            Assert.Equal("demo-folder", main.FolderId);
            Assert.Equal("Demo Company", main.UserName);
            var signature = await SignAsync(main);
            Assert.True(signature.IsSignatureCompleted);
            Assert.Null(signature.ErrorCause);
        }

        [Fact]
        public async Task SignsBrowsedFilesIntoTheSignFolderAndQuitsOnFinish()
        {
            var main = await EnterCodeAsync(null);
            var documents = (DocumentsPageViewModel)main.CurrentPage;
            foreach (var name in new[] { "contract.txt", "draft.txt" })
            {
                Host.OpenPaths.Enqueue(Path.Combine(Host.AppInfo.Root, name));
                File.WriteAllText(Host.OpenPaths.Last(), "Text of " + name);
                documents.BrowseCommand.Execute(null);
            }
            documents.RemoveFileCommand.Execute(documents.Files.Last());

            var signature = await SignAsync(main);

            Assert.True(signature.IsSignatureCompleted);
            Assert.Equal(Strings.SignCompleted, signature.SignProgressText);
            var signFolder = Path.Combine(Host.AppInfo.GetUserAppDataPath(), "Sign");
            Assert.Equal(new[] { "contract.txt" }, Directory.GetFiles(signFolder).Select(Path.GetFileName));
            Assert.Contains("Signer: CN=Wizard Test Signer", File.ReadAllText(Path.Combine(signFolder, "contract.txt")));
            await NextAsync(main);
            Assert.Equal(1, Host.QuitCount);
        }

        [Fact]
        public async Task BadCodeStaysOnTheFirstPageInError()
        {
            var main = await StartAsync();
            var page = (SignatureCodePageViewModel)main.CurrentPage;
            page.SignatureCode = "not-a-code";

            await NextAsync(main);

            Assert.True(page.IsInError);
            Assert.Same(page, main.CurrentPage);
        }

        [Fact]
        public async Task CancelOnTheDocumentsQuits()
        {
            var main = await EnterCodeAsync("demo-folder");

            Assert.True(main.CancelCommand.CanExecute(null));
            await ((AsyncDelegateCommand)main.CancelCommand).ExecuteAsync();

            Assert.Equal(Strings.SignCancelDescription, Host.Messages.Last());
            Assert.Empty(((DocumentsPageViewModel)main.CurrentPage).Files);
            Assert.Equal(1, Host.QuitCount);
        }

        [Fact]
        public async Task CancelDuringTheSignatureCancelsItWithoutQuitting()
        {
            var main = await EnterCodeAsync("demo-folder");
            var progress = main.Pages.OfType<SignaturePageViewModel>().Single();
            var cancelled = 0;
            var couldCancel = false;
            progress.PropertyChanged += (s, e) =>
            {
                if (progress.SignProgressStep == ProgressStep.Signing && Interlocked.Exchange(ref cancelled, 1) == 0)
                {
                    couldCancel = main.CancelCommand.CanExecute(null);
                    main.CancelCommand.Execute(null);
                }
            };

            var signature = await SignAsync(main);

            Assert.True(couldCancel);
            Assert.Equal((ProgressStep.Cancel, false, false), (signature.SignProgressStep, main.JobInProgress, signature.IsSignatureInProgress));
            Assert.Equal(0, Host.QuitCount);
        }

        /// <summary>
        /// Moves on to the certificates, chooses the test certificate and signs.
        /// </summary>
        private async Task<SignaturePageViewModel> SignAsync(MainWindowViewModel main)
        {
            await NextAsync(main);
            var certificate = Fixture.Certificate;
            ((CertificatePageViewModel)main.CurrentPage).SelectedCertificate = new CertificatViewModel(new CertDetails
            {
                DistinguishedName = certificate.SubjectName.Name,
                CertificateThumprint = certificate.Thumbprint,
                PublicKey = Fixture.PublicKey
            });
            await NextAsync(main);
            return (SignaturePageViewModel)main.CurrentPage;
        }
    }
}
