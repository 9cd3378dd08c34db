/*
 * Writes log entries through log4net. It builds one LoggingEvent per entry, carrying the caller
 * member, file name and line as properties, and maps the application's levels onto log4net levels
 * one to one.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Core;

namespace ZenvoTro.Core.Logging.Log4Net
{
    internal class Log4NetLogger : LoggerBase
    {
        public Log4NetLogger(Type type, bool writeUnsafeLogEntries)
            : base(type, writeUnsafeLogEntries)
        {
        }

        public override void WriteCore<T>(T entry)
        {
            // The log4net logger is looked up on every write, keyed by the calling assembly's
            // repository and this logger's type name.
            var logger = LogManager.GetLogger(Assembly.GetCallingAssembly(), Type.ToString());
            // A null entry message falls back to a text built from the exception, or to a
            // placeholder when there is no exception.
            var loggingEvent = new LoggingEvent(entry.Type, logger.Logger.Repository, logger.Logger.Name,
                ConvertToLog4NetLevel(entry.Level), entry.Message ?? GetDefaultMessage(entry.Exception),
                entry.Exception)
            {
                Properties = {["memberName"] = entry.MemberName}
            };

            // Only the file's name goes into the event, not the full path, and a null path stays
            // null.
            loggingEvent.Properties["fileName"] = entry.FilePath != null ? Path.GetFileName(entry.FilePath) : null;
            loggingEvent.Properties["lineNumber"] = entry.LineNumber;
            logger.Logger.Log(loggingEvent);
        }

        internal static Level ConvertToLog4NetLevel(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Fatal:
                    return Level.Fatal;
                case LogLevel.Error:
                    return Level.Error;
                case LogLevel.Warning:
                    return Level.Warn;
                case LogLevel.Info:
                    return Level.Info;
                case LogLevel.Debug:
                    return Level.Debug;
                case LogLevel.Trace:
                    return Level.Trace;
                case LogLevel.Verbose:
                    return Level.Verbose;
                // Any level outside the seven known values throws ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(level));
            }
        }
    }
}
