/*
 * Creates log4net-backed loggers and configures log4net from XML once, before the first logger is
 * handed out. It also archives the rolling log files found through the configured
 * RollingFileAppenders into a zip in the user's app data folder, then deletes the files it
 * archived. It can switch the text appenders between detailed and normal thresholds. The
 * unsafe-entry flag read from app settings at construction is passed to every logger it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Util.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;

namespace ZenvoTro.Core.Logging.Log4Net
{
    public class Log4NetLoggerFactory : ILoggerFactory
    {
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly object _configLock = new object();
        private readonly bool _writeUnsafeLogEntries;
        private bool _isConfigured;

        public Log4NetLoggerFactory(IAppInfoProvider appInfoProvider)
        {
            _appInfoProvider = appInfoProvider;
            string writeUnsafeLogEntriesString = System.Configuration.ConfigurationManager.AppSettings.Get("logging.unsafe");
            if (!string.IsNullOrEmpty(writeUnsafeLogEntriesString))
            {
                // A value that does not parse as a boolean leaves the flag false, as does a
                // missing or empty setting. Unsafe entries are therefore written only when the
                // setting reads true.
                bool.TryParse(writeUnsafeLogEntriesString, out _writeUnsafeLogEntries);
            }
        }

        public ILogger CreateLogger(Type type)
        {
            EnsureConfigured();
            return new Log4NetLogger(type, _writeUnsafeLogEntries);
        }

        public void ArchivePreviousLogs()
        {
            var archivedLogFile = PathHelper.Combine(_appInfoProvider.GetUserAppDataPath(), "archived-logs.zip");
            var currentLogFiles = GetOldLogFiles().ToList();
            // Update mode opens the existing archive or creates it, so each call adds entries to
            // the same zip. The file list is materialised first because it is edited by index
            // below.
            using (var archive = ZipFile.Open(archivedLogFile, ZipArchiveMode.Update))
            {
                for (int i = 0; i < currentLogFiles.Count; i++)
                {
                    var file = currentLogFiles[i];
                    try
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Optimal);
                    }
                    catch
                    {
                        // A file that could not be added is dropped from the list so it is not
                        // deleted afterwards. Decrementing i keeps the loop from skipping the
                        // entry that moves into this slot.
                        currentLogFiles.RemoveAt(i--);
                    }
                }
            }

            // Only files that made it into the archive remain here. A delete failure is ignored
            // and leaves that file in place.
            foreach (var file in currentLogFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                { }
            }
        }

        public void SetDetailedLogLevel(bool enableDetailedLogLevel)
        {
            foreach (var appender in LogManager.GetRepository(Assembly.GetCallingAssembly()).GetAppenders().OfType<TextWriterAppender>())
            {
                if (enableDetailedLogLevel)
                {
                    // Lowers the threshold to Debug only when it is above Debug, so a Trace or
                    // Verbose threshold stays as detailed as it is. Disabling always resets the
                    // threshold to Info.
                    if (appender.Threshold > Level.Debug)
                    {
                        appender.Threshold = Level.Debug;
                    }
                }
                else
                {
                    appender.Threshold = Level.Info;
                }
            }
        }

        private void EnsureConfigured()
        {
            // Double-checked lock: the outer test avoids locking once configuration is done, and
            // the inner one keeps two racing first callers from configuring twice.
            if (!_isConfigured)
            {
                lock (_configLock)
                {
                    if (!_isConfigured)
                    {
                        // The variable is set before the XML configuration is read, so it is
                        // already present in the process environment while log4net configures
                        // itself.
                        Environment.SetEnvironmentVariable("AppDataFolder", _appInfoProvider.GetUserAppDataPath());
                        XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetCallingAssembly()));
                        _isConfigured = true;
                    }
                }
            }
        }

        private static IEnumerable<string> GetOldLogFiles()
        {
            var appenders = LogManager.GetRepository(Assembly.GetCallingAssembly()).GetAppenders().OfType<RollingFileAppender>();
            foreach (var appender in appenders)
            {
                // Falls back to the current directory when the appender's file path yields no
                // directory name.
                var folder = Path.GetDirectoryName(appender.File) ?? Directory.GetCurrentDirectory();
                var fileName = Path.GetFileNameWithoutExtension(appender.File);
                var fileExt = Path.GetExtension(appender.File);
                // Matches rolled files by the appender's naming scheme. For a file app.log,
                // preserving the extension gives app.*.log; otherwise the pattern is app.log.*.
                var searchPattern = appender.PreserveLogFileNameExtension ? fileName + ".*" + fileExt : fileName + fileExt + ".*";
                foreach (var file in Directory.EnumerateFiles(folder, searchPattern))
                {
                    yield return file;
                }
            }
        }
    }
}
