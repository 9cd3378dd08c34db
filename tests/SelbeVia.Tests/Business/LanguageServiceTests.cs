/*
 * Checks that LanguageService takes its current language from General.Language in settings.json.
 * An exact name is kept, a regional one ("de-AT") falls back to its neutral language, and a
 * language name ("dutch") maps to its code. Each case writes the file under the test app-data
 * folder, loads the settings and deletes the folder at the end.
 */
using System.IO;
using System.Threading.Tasks;
using SelbeVia.Tests.Core;
using Xunit;
using ZenvoTro.Business;
using ZenvoTro.Configuration;
using ZenvoTro.FileSystem;

namespace SelbeVia.Tests.Business
{
    public class LanguageServiceTests
    {
        [Theory]
        [InlineData("fr", "fr")]
        [InlineData("de-AT", "de")]
        [InlineData("dutch", "nl")]
        public async Task PicksTheLanguageTheSetupWroteInTheSettings(string configured, string expected)
        {
            var appInfo = new TestAppInfoProvider();
            Directory.CreateDirectory(appInfo.GetUserAppDataPath());
            File.WriteAllText(Path.Combine(appInfo.GetUserAppDataPath(), "settings.json"), "{ \"General\": { \"Language\": \"" + configured + "\" } }");
            var settings = new SettingsProvider(new FileSystemProvider(), appInfo, null);
            await settings.LoadAsync();

            var language = new LanguageService(settings).CurrentLanguage;

            Assert.Equal(expected, language.Name);
            Directory.Delete(appInfo.Root, true);
        }
    }
}
