/*
 * Collects the application's log, settings and database files from the user app data folder into a
 * zip at a chosen path. The export copies the collected entries into a freshly emptied temp
 * folder, writes the zip from those copies and deletes the temp folder. It then opens the zip's
 * folder through the launcher. PromptExportLogAsync first writes a support info file, then asks
 * for a destination through a save dialog and runs the export only when one is chosen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Util.IO;
using Linq.Extras;

namespace ZenvoTro.Core.Logging
{
    public class LogExporter : ILogExporter
    {
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ILauncher _launcher;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly ILogger _logger;
        private readonly IFileSelectionProvider _fileSelectionProvider;
        private readonly IAppInfoLogger _appInfoLogger;

        public LogExporter(IFileSystemProvider fileSystemProvider, ILauncher launcher,
            IAppInfoProvider appInfoProvider, ILoggerFactory loggerFactory, IFileSelectionProvider fileSelectionProvider, IAppInfoLogger appInfoLogger)
        {
            _fileSystemProvider = fileSystemProvider;
            _launcher = launcher;
            _appInfoProvider = appInfoProvider;
            _logger = loggerFactory.CreateLogger<LogExporter>();
            _fileSelectionProvider = fileSelectionProvider;
            _appInfoLogger = appInfoLogger;
        }

        public async Task ExportLogToPathAsync(string fileName)
        {
            // A null or empty path ends the export without doing anything or reporting it.
            if (fileName.IsNullOrEmpty())
            {
                return;
            }

            List<ILocalFileSystemEntry> listLog = await GetListLogFilesAsync();
            List<ILocalFileSystemEntry> copiedListLog = await CopyLogFilesToTempAsync(listLog);

            // An exception from zipping propagates from here, so the temp folder is then left in
            // place and the launcher is not run.
            await ConstructZipFileAsync(fileName, copiedListLog);

            await DeleteTempFolderAsync();

            // Opens the folder that contains the zip, not the zip itself.
            _launcher.Run(PathHelper.GetDirectoryName(fileName));
        }

        public async Task<bool> PromptExportLogAsync()
        {
            // Written before the dialog is shown, whether or not the user then picks a
            // destination.
            await _appInfoLogger.WriteSupportInfoFileAsync();

            string defaultFileName = $"{_appInfoProvider.DisplayName}_logs_{DateTime.Now:s}.zip";
            // The sortable s format puts colons between hour, minute and second, which are not
            // allowed in Windows file names, so they become dashes.
            defaultFileName = defaultFileName.Replace(':', '-');
            string destinationPath = _fileSelectionProvider.ShowSaveDialog(false, defaultFileName);

            if (!destinationPath.IsNullOrEmpty())
            {
                await ExportLogToPathAsync(destinationPath);
                return true;
            }

            return false;
        }

        private async Task<List<ILocalFileSystemEntry>> CopyLogFilesToTempAsync(List<ILocalFileSystemEntry> sourcesLog)
        {
            var listLog = new List<ILocalFileSystemEntry>();

            ILocalFolder tempFolder = await _fileSystemProvider.GetTempFolderAsync();
            ILocalFolder companyTempFolder =
                await _fileSystemProvider.GetFolderAsync(GetTempFolder(tempFolder));

            // The folder is emptied by deleting and recreating it, so files left over from an
            // earlier export on the same day never end up in the zip.
            if (!await companyTempFolder.ExistsAsync())
            {
                await companyTempFolder.CreateAsync();
            }
            else
            {
                await companyTempFolder.DeleteAsync(true);
                await companyTempFolder.CreateAsync();
            }

            foreach (ILocalFileSystemEntry fileSystemEntry in sourcesLog)
            {
                // The zip is later built from these copies rather than from the original files.
                ILocalFileSystemEntry copiedEntry = await fileSystemEntry.CopyAsync(companyTempFolder);
                listLog.Add(copiedEntry);
            }

            return listLog;
        }

        /// <summary>
        /// Builds the path from the temp folder, the company name, then the product name followed
        /// by today's date as ddMMyyyy. DeleteTempFolderAsync recomputes this path instead of
        /// receiving it.
        /// </summary>
        private string GetTempFolder(ILocalFolder tempFolder)
        {
            return PathHelper.Combine(
                tempFolder.Path, 
                _appInfoProvider.CompanyName,
                $"{_appInfoProvider.ProductName}{DateTime.Now:ddMMyyyy}");

        }

        private async Task<List<ILocalFileSystemEntry>> GetListLogFilesAsync()
        {
            string settingsPath = _appInfoProvider.GetUserAppDataPath();
            ILocalFolder localAppData = await _fileSystemProvider.GetFolderAsync(settingsPath);
            var listLog = new List<ILocalFileSystemEntry>();

            // Each file pattern is searched in the app data folder itself. Subfolders join the
            // list only when their name matches the pattern below.
            listLog.AddRange(await localAppData.GetFilesAsync("settings.json"));
            listLog.AddRange(await localAppData.GetFilesAsync("archived-logs.zip"));
            listLog.AddRange(await localAppData.GetFilesAsync("*.txt"));
            listLog.AddRange(await localAppData.GetFilesAsync("*.db"));

            IEnumerable<ILocalFolder> folderLogs = (await localAppData.GetFoldersAsync()).Where(
                i => Regex.Match(i.Name, @".+\@[a-z0-9]*").Success);
            listLog.AddRange(folderLogs);
            
            return listLog;
        }

        private async Task DeleteTempFolderAsync()
        {
            ILocalFolder tempFolder = await _fileSystemProvider.GetTempFolderAsync();
            ILocalFolder companyTempFolder = await _fileSystemProvider.GetFolderAsync(GetTempFolder(tempFolder));
            await companyTempFolder.DeleteAsync(true);
        }

        private async Task ConstructZipFileAsync(string zipPath, List<ILocalFileSystemEntry> listLog)
        {
            ILocalFile zipFile = await _fileSystemProvider.GetFileAsync(zipPath);

            try
            {
                using (Stream stream = await zipFile.OpenWriteAsync())
                {
                    // Truncates the target so an existing file is fully replaced instead of
                    // keeping trailing bytes from older, longer content.
                    stream.SetLength(0);
                    // leaveOpen is true, so the archive does not dispose the stream. The outer
                    // using disposes it after the archive has finished writing on its own dispose.
                    using (var zipArchive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    {
                        foreach (ILocalFileSystemEntry logEntry in listLog)
                        {
                            // Is log entry a log folder
                            if (logEntry is ILocalFolder logFolder)
                            {
                                // A folder's files are stored with the folder's name as a prefix
                                // on their entry path, which keeps them apart from same-named
                                // top-level files.
                                var logFileList = await logFolder.GetFilesAsync();

                                foreach (ILocalFile logFile in logFileList)
                                {
                                    await FillZipEntryAsync(zipArchive, logFile, PathHelper.Combine(logFolder.Name, logFile.Name));
                                }

                                continue;
                            }

                            // Or a single log file
                            await FillZipEntryAsync(zipArchive, logEntry as ILocalFile, logEntry.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and then rethrown unchanged to the caller.
                _logger.Error()
                    .WithException(ex)
                    .WithMessage("Error during generation of zipped log files")
                    .Log();
                throw;
            }
        }

        private async Task FillZipEntryAsync(
            ZipArchive zipArchive, ILocalFile logEntry, string entryPath)
        {
            // Entries use the archive's default compression. Each file's content is streamed into
            // its entry, and both streams are closed before the next entry is created.
            ZipArchiveEntry entry = zipArchive.CreateEntry(entryPath);
            using (Stream fileStream = await logEntry.OpenReadAsync())
            using (Stream entryStream = entry.Open())
            {
                await fileStream.CopyToAsync(entryStream);
            }
        }
    }
}
