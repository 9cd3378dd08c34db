/*
 * Base for loggers. Each level method starts a LogEntryBuilder bound to this logger, its type and
 * a level. Write drops entries marked unsafe unless the logger was created to allow them, and
 * passes the rest to the subclass's WriteCore.
 */
using System;

namespace ZenvoTro.Core.Logging
{
    public abstract class LoggerBase : ILogger
    {
        private readonly bool _writeUnsafeLogEntries;

        public abstract void WriteCore<T>(T entry)
            where T : ILogEntry;

        protected LoggerBase(Type type, bool writeUnsafeLogEntries)
        {
            _writeUnsafeLogEntries = writeUnsafeLogEntries;
            Type = type;
        }

        public Type Type { get; }

        /// <summary>
        /// The level methods differ only in the level they pass. Caller member, file path and line
        /// default to null and 0 when not supplied.
        /// </summary>
        public LogEntryBuilder Verbose(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Verbose, memberName, filePath, lineNumber);
        }

        public LogEntryBuilder Trace(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Trace, memberName, filePath, lineNumber);
        }

        public LogEntryBuilder Debug(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Debug, memberName, filePath, lineNumber);
        }

        public LogEntryBuilder Info(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Info, memberName, filePath, lineNumber);
        }

        public LogEntryBuilder Warning(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Warning, memberName, filePath, lineNumber);
        }

        public LogEntryBuilder Error(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Error, memberName, filePath, lineNumber);
        }

        public LogEntryBuilder Fatal(
            string memberName = null,
            string filePath = null,
            int lineNumber = 0)
        {
            return CreateLogEntry(LogLevel.Fatal, memberName, filePath, lineNumber);
        }

        /// <summary>
        /// Virtual so that a subclass can hand out a different builder; the builder gets this
        /// logger as its target.
        /// </summary>
        protected virtual LogEntryBuilder CreateLogEntry(
            LogLevel level,
            string memberName,
            string filePath,
            int lineNumber)
        {
            return new LogEntryBuilder(this, Type, level, memberName, filePath, lineNumber);
        }

        public void Write<T>(T entry)
            where T : ILogEntry
        {
            // Entries not marked unsafe are always passed on; entries marked unsafe are passed on
            // only when the flag given at construction is true.
            if (!entry.IsUnsafe || _writeUnsafeLogEntries)
            {
                WriteCore(entry);
            }
        }

        /// <summary>
        /// Used when an entry has no message. It names the exception type and its message, or gives
        /// (no message) when there is no exception.
        /// </summary>
        protected static string GetDefaultMessage(Exception exception)
            => exception != null
                ? $"An exception of type '{exception.GetType()}' has been thrown: {exception.Message}"
                : "(no message)";
    }
}
