using System;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Creates loggers and manages the log files.
    /// </summary>
    public interface ILoggerFactory
    {
        /// <summary>
        /// The type is the one the logger's entries are logged for; see ILogEntry.Type.
        /// </summary>
        ILogger CreateLogger(Type type);

        /// <summary>
        /// Moves the log files of previous runs into the logs archive.
        /// </summary>
        void ArchivePreviousLogs();

        /// <summary>
        /// Turns the detailed log level on or off for the loggers of this factory.
        /// </summary>
        void SetDetailedLogLevel(bool enableDetailedLogLevel);
    }

    /// <summary>
    /// Contains <see cref="ILoggerFactory"/> extension methods.
    /// </summary>
    public static class LoggerFactoryExtensions
    {
        /// <summary>
        /// Creates a logger for <typeparamref name="T"/>.
        /// </summary>
        public static ILogger CreateLogger<T>(this ILoggerFactory factory)
        {
            return factory.CreateLogger(typeof(T));
        }
    }
}
