/*
 * Checks that SettingsProvider saves a section's protected value in protected form and restores it
 * in clear on load. A second provider on the same app-data folder reads the file back with the
 * same fake protection service. The folder is deleted at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SelbeVia.Tests.Core;
using Xunit;
using ZenvoTro.Configuration;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Security;
using ZenvoTro.FileSystem;

namespace SelbeVia.Tests.Configuration
{
    public class SettingsProviderTests
    {
        [Fact]
        public async Task SavesAndReloadsSectionWithProtectedValue()
        {
            var appInfo = new TestAppInfoProvider();
            var protection = new TestDataProtectionService();
            var provider = new SettingsProvider(new FileSystemProvider(), appInfo, protection);
            await provider.LoadAsync();
            provider.GetSettings<OAuthUserSettings>().AccessToken = "secret-token";
            provider.GetSettings<OAuthUserSettings>().DisplayName = "ada@example.org";

            await provider.SaveAsync();

            string json = File.ReadAllText(Path.Combine(appInfo.GetUserAppDataPath(), SettingsProvider.SettingsFileName));
            Assert.DoesNotContain("secret-token", json);
            // The file holds the token as Protect of it, the Base64 of the scrambled bytes, and
            // never as clear text.
            Assert.Contains(protection.Protect("secret-token"), json);
            var reloaded = new SettingsProvider(new FileSystemProvider(), appInfo, protection);
            await reloaded.LoadAsync();
            Assert.Equal("secret-token", reloaded.GetSettings<OAuthUserSettings>().AccessToken);
            Assert.Equal("ada@example.org", reloaded.GetSettings<OAuthUserSettings>().DisplayName);
            Directory.Delete(appInfo.Root, true);
        }

        /// <summary>
        /// Stands in for the operating system's data protection: a reversible scrambling.
        /// </summary>
        private class TestDataProtectionService : IDataProtectionService
        {
            /// <summary>
            /// Each byte is XORed with 0x5A and then the order is reversed. For example, "ab"
            /// (0x61, 0x62) becomes 0x3B, 0x38 and then 0x38, 0x3B. Unprotect reverses first and
            /// XORs again, so it exactly undoes Protect.
            /// </summary>
            public byte[] Protect(byte[] clearBytes) => clearBytes.Select(b => (byte)(b ^ 0x5A)).Reverse().ToArray();

            public byte[] Unprotect(byte[] protectedBytes) => protectedBytes.Reverse().Select(b => (byte)(b ^ 0x5A)).ToArray();

            public string Protect(string clearText) => Convert.ToBase64String(Protect(Encoding.UTF8.GetBytes(clearText)));

            public string Unprotect(string protectedText) => Encoding.UTF8.GetString(Unprotect(Convert.FromBase64String(protectedText)));
        }
    }
}
