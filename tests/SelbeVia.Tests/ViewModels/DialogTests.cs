using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SelbeVia.Localization;
using SelbeVia.ViewModels.Dialogs;
using Unity;
using Xunit;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;

namespace SelbeVia.Tests.ViewModels
{
    /// <summary>
    /// The Settings and About dialogs of the main window.
    /// </summary>
    public class DialogTests : ViewModelTestsBase
    {
        public DialogTests(ViewModelsFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public async Task SettingsSaveTheProxyAndRestoreItWhenTheProxyFails()
        {
            var main = await StartAsync();
            var serverPort = new Uri(Fixture.ServerUrl).Port;
            main.SettingsCommand.Execute(null);
            var dialog = (SettingsDialogViewModel)Host.Dialog;
            bool? closedWith = null;
            dialog.CloseRequested += (s, e) => closedWith = e.DialogResult;
            (dialog.UseProxy, dialog.ProxyAddress, dialog.ProxyPort, dialog.ProxyDomain, dialog.ProxyUsername, dialog.ProxyPassword) = (true, "127.0.0.1", serverPort, "CORP", "ada", "secret");

            await ((AsyncDelegateCommand)dialog.RightButtons[0].Command).ExecuteAsync();

            Assert.True(closedWith);
            var server = Container.Resolve<ISettingsProvider>().GetSettings<ServerSettings>();
            var saved = Assert.Single(server.Profiles);
            Assert.Equal((saved.Guid, "CORP", AuthenticationType.Ntlm), (server.ProxyProfile.Value, saved.Domain, saved.AuthenticationType));
            Assert.Contains(saved.Guid.ToString(), File.ReadAllText(Path.Combine(Host.AppInfo.GetUserAppDataPath(), "settings.json")));

            closedWith = null;
            main.SettingsCommand.Execute(null);
            Assert.Equal(("127.0.0.1", serverPort, "ada", "secret"), (dialog.ProxyAddress, dialog.ProxyPort, dialog.ProxyUsername, dialog.ProxyPassword));
            dialog.ProxyPort = FreePort();
            await ((AsyncDelegateCommand)dialog.RightButtons[0].Command).ExecuteAsync();

            Assert.Null(closedWith);
            Assert.Equal(Strings.ConnectionProxyError, Host.Messages.Last());
            Assert.Equal((saved.Guid, serverPort), (server.ProxyProfile.Value, Assert.Single(server.Profiles).Port));
        }

        [Fact]
        public async Task UpdateCheckShowsOneDialogPerCheck()
        {
            Fixture.WriteLatestVersion("9.0");
            var main = await EnterCodeAsync(null);
            main.AboutCommand.Execute(null);
            var about = (AboutDialogViewModel)Host.Dialog;

            await ((AsyncDelegateCommand)about.CheckForUpdateCommand).ExecuteAsync();
            await ((AsyncDelegateCommand)about.CheckForUpdateCommand).ExecuteAsync();

            Assert.Equal(3, Host.Messages.Count(m => m == Strings.CheckUpdate_Maj));
            Fixture.WriteLatestVersion("0.1");
            await ((AsyncDelegateCommand)about.CheckForUpdateCommand).ExecuteAsync();
            Assert.Equal(Strings.CheckUpdate_NoUpdate, Host.Messages.Last());
        }

        [Fact]
        public async Task DiagnosticExportsTheLogs()
        {
            var main = await StartAsync();
            main.AboutCommand.Execute(null);
            Host.SavePath = Path.Combine(Host.AppInfo.Root, "logs.zip");

            await ((AsyncDelegateCommand)((AboutDialogViewModel)Host.Dialog).DiagnosticCommand).ExecuteAsync();

            using (var zip = ZipFile.OpenRead(Host.SavePath))
            {
                Assert.Contains(AppInfoLogger.SupportInfoFileName, zip.Entries.Select(e => e.Name));
            }
            Assert.Equal(Host.AppInfo.Root, Host.Launched);
        }

        [Fact]
        public async Task SupportAndLicenceTermsOpenTheirUrlsInTheBrowser()
        {
            var main = await EnterCodeAsync(null);
            var opened = Path.Combine(Host.AppInfo.Root, "opened.txt");
            var opener = Path.Combine(Host.AppInfo.Root, "bin", "xdg-open");
            Directory.CreateDirectory(Path.GetDirectoryName(opener));
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(opener) + Path.PathSeparator + path);
            try
            {
                main.SupportCommand.Execute(null);
                await WaitForLinesAsync(opened, 1);
                main.AboutCommand.Execute(null);
                ((AboutDialogViewModel)Host.Dialog).LicenseTermsCommand.Execute(null);

                Assert.Equal(new[] { "https://support.example/", "https://support.example/terms" }, await WaitForLinesAsync(opened, 2));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        private static async Task<string[]> WaitForLinesAsync(string file, int count)
        {
            for (var i = 0; i < 100 && !(File.Exists(file) && File.ReadAllLines(file).Length >= count); i++)
            {
                await Task.Delay(100);
            }
            return File.ReadAllLines(file);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
