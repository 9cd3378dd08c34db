using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using SelbeVia.SetupActions;
using Xunit;
using ZenvoTro.SetupActions;

namespace SelbeVia.Tests.SetupActions
{
    /// <summary>
    /// Runs the SetupActions program in its own process, with LocalApplicationData (XDG_DATA_HOME)
    /// and the current folder set to a temporary folder.
    /// </summary>
    public class SetupActionsTests : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("setupactions").FullName;

        private string SettingsFolder => Path.Combine(_folder, "Raltezo", "raltezo_sign");

        private string SettingsPath => Path.Combine(SettingsFolder, "settings.json");

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SetGeneralInfo_WithoutSettingsFile_WritesGeneralSignAndServer()
        {
            Assert.Equal(0, Run("SetGeneralInfo", "-language", Base64("fr-FR"), "-serverURL", Base64("https://127.0.0.1:5080/")));

            JObject settings = JObject.Parse(File.ReadAllText(SettingsPath));
            Assert.Equal("fr-FR", (string)settings["General"]["Language"]);
            Assert.Equal(SettingsFolder, (string)settings["Sign"]["TemporaryFolderPath"]);
            Assert.Equal("https://127.0.0.1:5080/", (string)settings["Server"]["ServerUrl"]);
        }

        [Fact]
        public void SetGeneralInfo_WithSettingsFile_ReplacesGeneralAndKeepsSignAndServer()
        {
            Directory.CreateDirectory(SettingsFolder);
            File.WriteAllText(SettingsPath, "{\"General\":{\"Language\":\"en\"},\"Sign\":{\"TemporaryFolderPath\":\"/kept\"},\"Server\":{\"ServerUrl\":\"https://kept/\"}}");

            Assert.Equal(0, Run("SetGeneralInfo", "-language", Base64("de"), "-serverURL", Base64("https://127.0.0.1:5080/")));

            JObject settings = JObject.Parse(File.ReadAllText(SettingsPath));
            Assert.Equal("de", (string)settings["General"]["Language"]);
            Assert.Equal("/kept", (string)settings["Sign"]["TemporaryFolderPath"]);
            Assert.Equal("https://kept/", (string)settings["Server"]["ServerUrl"]);
        }

        [Fact]
        public void SetGeneralInfo_WithoutLanguage_WritesNothing()
        {
            Assert.Equal(0, Run("SetGeneralInfo", "-serverURL", Base64("https://127.0.0.1:5080/")));

            Assert.False(Directory.Exists(Path.Combine(_folder, "Raltezo")));
        }

        [Fact]
        public void GenerateIssFiles_WritesEveryArgumentAndAction()
        {
            Assert.Equal(0, Run("GenerateIssFiles"));

            string setupInfo = File.ReadAllText(Path.Combine(_folder, "setupInfo.iss"));
            string external = File.ReadAllText(Path.Combine(_folder, "external.iss"));
            foreach (string name in new[] { "language", "serverURL", "applicationName", "companyName", "publisher", "applicationURL", "applicationIconFile" })
            {
                Assert.Contains($"    {name}: WideString;", setupInfo);
                Assert.Contains($"if setupInfo.{name} <> '' then", external);
                Assert.Contains($"' -{name} ' + Encode64(GetStringAsUtf8(setupInfo.{name}))", external);
            }
            foreach (string action in Enum.GetNames(typeof(SelbeViaSetupAction)))
            {
                Assert.Contains($"RunSetupActions('{action}', setupInfo)", external);
            }
        }

        [Fact]
        public void Process_WithBadCommandLine_ReturnsMinusOne()
        {
            Assert.Equal(-1, new SelbeViaSetupActionPerformer().Process(new[] { "UnknownAction" }));
        }

        [Fact]
        public void SystemProxyCredentialsAreUnescaped()
        {
            Assert.True(new SystemProxyHelper(new TestSetupActionsLogger()).TryParse("http://CORP%5Cada:p%40ss%3Bword@proxy.corp:8080/", out Uri proxy, out NetworkCredential credentials));

            Assert.Equal(new Uri("http://proxy.corp:8080/"), proxy);
            Assert.Equal(("CORP", "ada", "p@ss;word"), (credentials.Domain, credentials.UserName, credentials.Password));
        }

        private int Run(params string[] args)
        {
            var startInfo = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = _folder,
                RedirectStandardOutput = true
            };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SetupActions.dll"));
            foreach (string arg in args)
            {
                startInfo.ArgumentList.Add(arg);
            }
            startInfo.Environment["XDG_DATA_HOME"] = _folder;
            using (Process process = Process.Start(startInfo))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private class TestSetupActionsLogger : ISetupActionsLogger
        {
            public void Log(string log)
            {
            }
        }
    }
}
