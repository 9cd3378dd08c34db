/*
 * Builds a text block of application, runtime and culture details, then saves it as a UTF-8 file
 * in the user's application data folder. Each call makes the text again and replaces the file's
 * whole content.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Writes the application and system information into <see cref="SupportInfoFileName"/>, in the user data folder
    /// where <see cref="LogExporter"/> collects the log files.
    /// </summary>
    public class AppInfoLogger : IAppInfoLogger
    {
        /// <summary>
        /// The name is public, so other code can find the file by the same name.
        /// </summary>
        public const string SupportInfoFileName = "support-info.txt";

        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IFileSystemProvider _fileSystemProvider;

        public AppInfoLogger(IAppInfoProvider appInfoProvider, IFileSystemProvider fileSystemProvider)
        {
            _appInfoProvider = appInfoProvider;
            _fileSystemProvider = fileSystemProvider;
        }

        public async Task WriteSupportInfoFileAsync()
        {
            // The date uses the "s" pattern (yyyy-MM-ddTHH:mm:ss) with no offset, so it reads as
            // UTC only through its label. The culture line shows the current UI culture, not the
            // formatting culture.
            var info = new StringBuilder()
                .AppendLine($"Date (UTC): {DateTime.UtcNow:s}")
                .AppendLine($"Application: {_appInfoProvider.DisplayName} ({_appInfoProvider.ProductName})")
                .AppendLine($"Company: {_appInfoProvider.CompanyName}")
                .AppendLine($"Version: {_appInfoProvider.Version}")
                .AppendLine($"Build: {_appInfoProvider.InformationalVersion}")
                .AppendLine($"Executable: {_appInfoProvider.GetExecutablePath()}")
                .AppendLine($"Operating system: {RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})")
                .AppendLine($"Runtime: {RuntimeInformation.FrameworkDescription}")
                .AppendLine($"Culture: {CultureInfo.CurrentUICulture.Name}");

            // The folder is resolved from the per-user application data path given by
            // IAppInfoProvider.
            ILocalFolder folder = await _fileSystemProvider.GetFolderAsync(_appInfoProvider.GetUserAppDataPath());
            // The folder, with any missing parents, is created before the file is reached, so the
            // write does not fail on a first run.
            await folder.CreateAsync();
            ILocalFile file = await folder.GetFileAsync(SupportInfoFileName);
            // WriteAllBytesAsync sets the whole content, so an older support file is overwritten
            // and not appended to. Encoding.UTF8.GetBytes writes no byte order mark.
            await file.WriteAllBytesAsync(Encoding.UTF8.GetBytes(info.ToString()));
        }
    }
}
