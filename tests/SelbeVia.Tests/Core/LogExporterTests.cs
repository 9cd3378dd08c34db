/*
 * Runs a log export end to end with the real file system and log4net factory. The save dialog
 * returns a fixed path, and the launcher only records what it was asked to open. The user data
 * folder is seeded with a log, settings, a nested user log and a non-log file. The test then
 * checks the zip's entries, that another product's folder in the company temp folder survives, and
 * that the export root is opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenvoTro.Core;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Logging.Log4Net;
using ZenvoTro.FileSystem;

namespace SelbeVia.Tests.Core
{
    public class LogExporterTests
    {
        [Fact]
        public async Task ExportZipsLogFilesAndSupportInfo()
        {
            var appInfo = new TestAppInfoProvider();
            string data = appInfo.GetUserAppDataPath();
            Directory.CreateDirectory(Path.Combine(data, "ada@example"));
            File.WriteAllText(Path.Combine(data, "settings.json"), "{}");
            File.WriteAllText(Path.Combine(data, "log.txt"), "started");
            File.WriteAllText(Path.Combine(data, "ada@example", "user.txt"), "user log");
            File.WriteAllText(Path.Combine(data, "cache.bin"), "not a log");
            string zipPath = Path.Combine(appInfo.Root, "logs.zip");
            // A file of zeros already sits at the save path, so the export must replace it for the
            // zip read below to list only the exported entries.
            File.WriteAllBytes(zipPath, new byte[100000]);
            // The company name carries a per-instance GUID suffix, so this temp folder belongs to
            // this test alone.
            string companyTemp = Path.Combine(Path.GetTempPath(), appInfo.CompanyName);
            Directory.CreateDirectory(Path.Combine(companyTemp, "OtherProduct"));
            var fileSystem = new FileSystemProvider();
            var launcher = new TestLauncher();
            var exporter = new LogExporter(fileSystem, launcher, appInfo, new Log4NetLoggerFactory(appInfo),
                new TestFileSelectionProvider(zipPath), new AppInfoLogger(appInfo, fileSystem));

            Assert.True(await exporter.PromptExportLogAsync());

            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                // Ordinal ordering fixes the expected order. The absent cache.bin shows that
                // non-log files are left out, while settings.json is kept. The nested log keeps
                // its relative path with a forward slash.
                Assert.Equal(
                    new[] { "ada@example/user.txt", "log.txt", "settings.json", AppInfoLogger.SupportInfoFileName },
                    zip.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
            }

            // Whatever the export may create under the company temp folder must be gone
            // afterwards, while the other product's folder is left in place.
            Assert.Equal(new[] { Path.Combine(companyTemp, "OtherProduct") }, Directory.GetDirectories(companyTemp));
            // The launcher is expected to have been asked to open the test root, the folder that
            // holds the zip.
            Assert.Equal(appInfo.Root, launcher.Opened);
            Directory.Delete(companyTemp, true);
            Directory.Delete(appInfo.Root, true);
        }

        /// <summary>
        /// Records the last file name passed to Run and returns no process. The other members
        /// throw, because the export is not expected to call them.
        /// </summary>
        private class TestLauncher : ILauncher
        {
            public string Opened { get; private set; }

            public IProcess Run(string fileName, string arguments = null, bool useShellExecute = true)
            {
                Opened = fileName;
                return null;
            }

            public IProcess RunAsAdmin(string fileName, string arguments = null, bool useShellExecute = true) => throw new NotSupportedException();

            public FindAssociatedExecutableResult FindAssociatedExecutable(string documentPath) => throw new NotSupportedException();
        }

        /// <summary>
        /// Answers every save dialog with the path given to the constructor and ignores its
        /// arguments.
        /// </summary>
        private class TestFileSelectionProvider : IFileSelectionProvider
        {
            private readonly string _savePath;

            public TestFileSelectionProvider(string savePath)
            {
                _savePath = savePath;
            }

            public string ShowSaveDialog(bool isFolderPicker = false, string initialFileName = null) => _savePath;

            public IReadOnlyCollection<string> ShowOpenFilesOrFoldersDialog() => throw new NotSupportedException();

            public IReadOnlyCollection<string> ShowOpenDialog(bool isFolderPicker = false, bool multiSelect = false) => throw new NotSupportedException();
        }
    }
}
