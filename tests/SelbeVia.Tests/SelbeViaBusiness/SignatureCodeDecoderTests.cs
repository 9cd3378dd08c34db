/*
 * Checks that a signature code issued by the fixture's server sets the folder and saves the
 * application code to the settings file. It also checks that expired, tampered and foreign-key
 * codes are refused.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SelbeVia.Business.Services;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using SigningServer;
using Unity;
using Xunit;
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Tests.SelbeViaBusiness
{
    public class SignatureCodeDecoderTests : IClassFixture<BusinessFixture>
    {
        private readonly BusinessFixture _fixture;

        public SignatureCodeDecoderTests(BusinessFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task ValidCodeConfiguresTheApplicationCodeAndTheFolder()
        {
            var container = await _fixture.CreateContainerAsync();
            // The code names an application code other than the fixture's default, so finding it
            // in the saved settings proves the decoder wrote it.
            var code = _fixture.Issuer.Issue("LOCKED-APP", "demo-folder", TimeSpan.FromMinutes(5));

            await container.Resolve<SignatureCodeDecoder>().ConfigureWithSignatureCodeAsync(code);

            Assert.Equal("demo-folder", container.Resolve<IDocumentsSigningProvider>().FolderId);
            // A second container on the same app info reads the settings from disk, not from the
            // first container's memory.
            var saved = (await _fixture.CreateContainerAsync()).Resolve<ISettingsProvider>();
            await saved.LoadAsync(); // reads the settings file again
            Assert.Equal("LOCKED-APP", saved.GetSettings<SignSettings>().ApplicationCode);
        }

        [Theory]
        [InlineData("expired")]
        [InlineData("badly signed")]
        [InlineData("unknown key")]
        public async Task InvalidCodeIsRefused(string fault)
        {
            var container = await _fixture.CreateContainerAsync();
            // A lifetime of minus five minutes issues a code that has already expired. The other
            // faults start from a valid code and alter it below.
            var code = _fixture.Issuer.Issue(BusinessFixture.AppCode, null, TimeSpan.FromMinutes(fault == "expired" ? -5 : 5));
            if (fault == "badly signed")
            {
                var other = _fixture.Issuer.Issue("LOCKED-APP", null, TimeSpan.FromMinutes(5));
                // Everything from this code's last dot onward is replaced by the matching tail of
                // another code, so the head and tail no longer belong together.
                code = code.Substring(0, code.LastIndexOf('.')) + other.Substring(other.LastIndexOf('.'));
            }
            if (fault == "unknown key")
            {
                // An issuer with its own keys folder under the test root signs with a key that the
                // container does not hold.
                code = new SignatureCodeIssuer(Path.Combine(_fixture.AppInfo.Root, "untrusted-keys")).Issue(BusinessFixture.AppCode, null, TimeSpan.FromMinutes(5));
            }

            await Assert.ThrowsAsync<InvalidSignatureCodeException>(() => container.Resolve<SignatureCodeDecoder>().ConfigureWithSignatureCodeAsync(code));
        }
    }
}
