/*
 * Calls the signing communication service directly against the fixture's server. It covers client
 * info and the unknown-code error, a non-JSON error page from a local test HTTP server, and folder
 * documents downloaded into the temporary folder. It also follows a collect through signing,
 * failure and cancellation, and checks update comparison and connection probing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelbeVia.Core.Business;
using SelbeVia.Core.Exceptions;
using SelbeVia.Tests.Communication;
using Xunit;
using ZenvoTro.Core.Business.Exceptions;

namespace SelbeVia.Tests.SelbeViaCommunication
{
    public class SigningCommunicationServiceTests : IClassFixture<SigningServerFixture>
    {
        private const string AppCode = "DEMO-APP";

        private readonly SigningServerFixture _fixture;

        public SigningCommunicationServiceTests(SigningServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task GetsClientInfoOfKnownApplicationCode()
        {
            ClientInfo info = await _fixture.Service.GetClientInfoAsync(AppCode);

            Assert.Equal("Demo Company", info.Name);
            Assert.Equal("https://support.example/terms", info.CGU);
            // The authorizations are expected in exactly this order.
            Assert.Equal(new[] { ClientAppAuthorizationType.EXTERNAL_FOLDER, ClientAppAuthorizationType.LOCAL_DOCUMENT }, info.ClientAppAuthorizations);
        }

        [Fact]
        public async Task UnknownApplicationCodeThrowsUnknownApplicationCodeException()
        {
            var ex = await Assert.ThrowsAsync<UnknownApplicationCodeException>(() => _fixture.Service.GetClientInfoAsync("NO-SUCH-APP"));

            // The exception carries the application code that was not found.
            Assert.Equal("NO-SUCH-APP", ex.ApplicationCode);
        }

        [Fact]
        public async Task ErrorPageThatIsNotJsonGivesTheErrorOfItsStatus()
        {
            // The local server answers every request with a 500 and an HTML body. The service is
            // expected to map the status itself to InternalServerErrorException, since the body is
            // not JSON.
            using var proxy = new TestHttpServer((i, response) =>
            {
                response.StatusCode = 500;
                return "<html><body>Proxy error</body></html>";
            });
            // A service created with this address talks to the local server instead of the signing
            // server.
            var service = await _fixture.CreateServiceAsync(proxy.Url);

            await Assert.ThrowsAsync<InternalServerErrorException>(() => service.GetClientInfoAsync(AppCode));
        }

        [Fact]
        public async Task FolderDocumentsAreDownloadedIntoTheTemporaryFolder()
        {
            DocumentToSign document = Assert.Single(await _fixture.Service.GetDocumentsToSignAsync(AppCode, "demo-folder"));

            // CreateServiceAsync set the temporary folder to temp under the root. Downloads land
            // in a subfolder named after the folder id.
            Assert.Equal(Path.Combine(_fixture.AppInfo.Root, "temp", "demo-folder", "agreement.txt"), document.FilePath);
            // The downloaded bytes must equal the sample file in the server's data copy.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_fixture.DataPath, "folders", "demo-folder", "agreement.txt")), File.ReadAllBytes(document.FilePath));
            Assert.Equal(("agreement.txt", SignType.CAdES, DocumentError.None), (document.LocalDocumentId, document.Kind, document.Error));
        }

        [Fact]
        public async Task UnknownFolderThrowsFolderIdUnknownException()
        {
            await Assert.ThrowsAsync<FolderIdUnknownException>(() => _fixture.Service.GetDocumentsToSignAsync(AppCode, "no-such-folder"));
        }

        [Fact]
        public async Task SignedCollectCompletesAndGivesTheSignedDocuments()
        {
            CollectInfo collect = await CreateCollectAsync();
            // Each digest the server requests is signed with the fixture's private key, and every
            // answer is given the Unused kind.
            var signatures = collect.SignatureRequest.Select(r => new DigestToSign { DocumentId = r.DocumentId, Digest = _fixture.Sign(r.DigestToSign), Kind = SignType.Unused }).ToList();

            // SignCollectAsync is expected to return true for correct signatures and false in the
            // wrong-signature case below.
            Assert.True(await _fixture.Service.SignCollectAsync(AppCode, _fixture.PublicKey, signatures, collect.Id, CancellationToken.None));

            Assert.Equal(CollectStatus.Complete, (await _fixture.Service.GetCollectStatusAsync(AppCode, _fixture.PublicKey, collect.Id, CancellationToken.None)).Status);
            CollectData data = await _fixture.Service.GetCollectAsync(AppCode, _fixture.PublicKey, collect.Id, CancellationToken.None);
            SignedDocument signed = Assert.Single(data.Documents);
            Assert.Equal("contract.txt", signed.Name);
            // The content is base64. Decoded, it is expected to start with the original text and
            // contain a signer line for the fixture's subject.
            string content = Encoding.UTF8.GetString(Convert.FromBase64String(signed.Content));
            Assert.StartsWith("Contract text", content);
            Assert.Contains("Signer: CN=Test Signer", content);
        }

        [Fact]
        public async Task WrongSignatureFailsTheCollect()
        {
            CollectInfo collect = await CreateCollectAsync();
            // Every answer signs a digest other than the one requested. The signature is well
            // formed but covers the wrong data, so the server is expected to fail the collect.
            var signatures = collect.SignatureRequest.Select(r => new DigestToSign { DocumentId = r.DocumentId, Digest = _fixture.Sign(Convert.ToBase64String(new byte[32])), Kind = SignType.Unused }).ToList();

            Assert.False(await _fixture.Service.SignCollectAsync(AppCode, _fixture.PublicKey, signatures, collect.Id, CancellationToken.None));

            Assert.Equal(CollectStatus.Failed, (await _fixture.Service.GetCollectStatusAsync(AppCode, _fixture.PublicKey, collect.Id, CancellationToken.None)).Status);
        }

        [Fact]
        public async Task CancelledCollectIsCancelled()
        {
            CollectInfo collect = await CreateCollectAsync();

            Assert.True(await _fixture.Service.CancelCollectAsync(AppCode, _fixture.PublicKey, collect.Id));

            Assert.Equal(CollectStatus.Cancelled, (await _fixture.Service.GetCollectStatusAsync(AppCode, _fixture.PublicKey, collect.Id, CancellationToken.None)).Status);
        }

        [Fact]
        public async Task UpdateCheckComparesTheVersionWithTheLatest()
        {
            Assert.True((await _fixture.Service.CheckForUpdatesAsync(AppCode, "2.80.2.0")).UpToDate);

            var update = await _fixture.Service.CheckForUpdatesAsync(AppCode, "2.79.0.0");

            Assert.False(update.UpToDate);
            Assert.Equal(new Version(2, 80, 2, 0), update.Version);
            // Metadata values are strings, so the flag compares as "false".
            Assert.Equal("false", update.Metadata["nonAdmin"]);
        }

        [Fact]
        public async Task CheckConnectionTellsWhetherTheServerAnswers()
        {
            // Binding to port 0 lets the system choose a free port. Stopping the listener then
            // leaves an address where nothing answers.
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            string nothingListens = $"http://127.0.0.1:{((IPEndPoint)portFinder.LocalEndpoint).Port}/";
            portFinder.Stop();

            Assert.True(await _fixture.Service.CheckConnectionAsync());
            // Against a refused connection the probe is expected to return false rather than
            // throw.
            Assert.False(await (await _fixture.CreateServiceAsync(nothingListens)).CheckConnectionAsync());
        }

        /// <summary>
        /// Creates a collect for one in-memory document with base64 content. The server later
        /// reports its name as contract.txt, the file name at the end of the path.
        /// </summary>
        private Task<CollectInfo> CreateCollectAsync()
        {
            var document = new DocumentToSign("/home/user/contract.txt", SignType.CAdES) { Content = Convert.ToBase64String(Encoding.UTF8.GetBytes("Contract text")) };
            return _fixture.Service.CreateCollectAsync(AppCode, _fixture.PublicKey, null, new List<DocumentToSign> { document });
        }
    }
}
