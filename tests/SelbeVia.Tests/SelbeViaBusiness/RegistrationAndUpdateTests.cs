/*
 * Tests registration and update handling through containers that the business fixture points at
 * its local signing server. Registration is judged by the user settings it fills and the event it
 * raises. Update checks are judged by which of two events fires after the server's update file is
 * rewritten. The installer download is judged by the requests the server records when the settings
 * name the server itself as proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SelbeVia.Business.Services;
using SelbeVia.Business.Settings;
using SelbeVia.Communication;
using SelbeVia.Core.Update;
using Unity;
using Xunit;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Update;

namespace SelbeVia.Tests.SelbeViaBusiness
{
    public class RegistrationAndUpdateTests : IClassFixture<BusinessFixture>
    {
        private readonly BusinessFixture _fixture;

        public RegistrationAndUpdateTests(BusinessFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task RegistrationFillsTheUserSettings()
        {
            var container = await _fixture.CreateContainerAsync();
            var registration = container.Resolve<IRegistrationService>();
            var registered = false;
            registration.UserRegistered += (s, e) => registered = true;

            await registration.RegisterUserAsync(BusinessFixture.AppCode);

            var user = container.Resolve<ISettingsProvider>().GetSettings<UserSettings>();
            // Comparing one tuple reports all three settings in a single failure message.
            Assert.Equal(("Demo Company", "https://support.example/", "https://support.example/terms"), (user.Name, user.Support, user.CGU));
            Assert.True(registered);
        }

        /// <summary>
        /// Against the test app info's version 1.0, version 0.9 gives no update and 2.0 gives one
        /// with its download address. With NeverUpdate set, an automatic check raises neither
        /// event, so the result stays null.
        /// </summary>
        [Theory]
        [InlineData("0.9.0.0", true, false, "none")]
        [InlineData("2.0.0.0", true, false, "2.0.0.0 https://downloads.example/setup.exe")]
        [InlineData("2.0.0.0", false, true, null)]
        public async Task UpdateCheckTellsWhetherAnUpdateIsAvailable(string latestVersion, bool userInitiated, bool neverUpdate, string expected)
        {
            // Each case rewrites the server's update file before building its container, so the
            // check sees that case's version.
            File.WriteAllText(Path.Combine(_fixture.DataPath, "update.json"), "{\"version\":\"" + latestVersion + "\",\"downloadUrl\":\"https://downloads.example/setup.exe\",\"metadata\":{}}");
            var container = await _fixture.CreateContainerAsync();
            // NeverUpdate is set on this container's settings before the update manager is
            // resolved and run.
            container.Resolve<ISettingsProvider>().GetSettings<UpdateSettings>().NeverUpdate = neverUpdate;
            var updateManager = container.Resolve<IUpdateManager>();
            string raised = null;
            updateManager.NoUpdateAvailable += (s, e) => raised = "none";
            // The event's info is cast to SignUpdateInfo to read the download address.
            updateManager.UpdateAvailable += (s, e) => raised = e.UpdateInfo.Version + " " + ((SignUpdateInfo)e.UpdateInfo).DownloadUrl;

            await updateManager.CheckUpdateAsync(userInitiated);

            Assert.Equal(expected, raised);
        }

        [Fact]
        public async Task UpdateInstallerIsDownloadedThroughTheProxyOfTheSettings()
        {
            var container = await _fixture.CreateContainerAsync();
            var server = container.Resolve<ISettingsProvider>().GetSettings<ServerSettings>();
            // A proxy at the loopback address on the server's own port routes proxied requests to
            // the test server, which then records them.
            var proxy = new ProxyProfile { Guid = Guid.NewGuid(), HostName = "127.0.0.1", Port = new Uri(_fixture.ServerUrl).Port, IsServerProxy = true };
            (server.Profiles, server.ProxyProfile) = (new List<ProxyProfile> { proxy }, proxy.Guid);
            // The communication client is initialized again so that it uses the proxy just written
            // to the settings.
            await container.Resolve<ISigningCommunicationService>().InitializeClientAndProxyAsync();
            var updateManager = container.Resolve<IUpdateManager>();
            var downloaded = false;
            updateManager.DownloadedUpdate += (s, e) => downloaded = true;

            // Record.ExceptionAsync absorbs any failure of the install step. Only the download and
            // its event matter here.
            await Record.ExceptionAsync(() => updateManager.DownloadAndInstallUpdateAsync(new SignUpdateInfo { DownloadUrl = "http://updates.example/api/folders/demo-folder/documents/agreement.txt" }));

            Assert.True(downloaded);
            // The recorded path is that of the download address, although its host is not the
            // server. This shows the request went through the server acting as proxy.
            Assert.Contains("GET /api/folders/demo-folder/documents/agreement.txt", _fixture.Requests);
        }
    }
}
