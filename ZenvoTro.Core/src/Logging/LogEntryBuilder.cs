/*
 * Holds one log entry while it is built. The entry is made with its logger, level and caller info,
 * then filled by the With methods, each of which returns the same instance for chaining, and
 * finally handed to the logger by Log.
 */
using System;
using System.Globalization;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Builds a log entry, then writes it with <see cref="Log"/>.
    /// </summary>
    public class LogEntryBuilder : ILogEntry
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The level methods of ILogger pass the caller info through here, and the values stay
        /// fixed for the builder's lifetime.
        /// </summary>
        public LogEntryBuilder(ILogger logger, Type type, LogLevel level, string memberName, string filePath, int lineNumber)
        {
            _logger = logger;
            Type = type;
            Level = level;
            MemberName = memberName;
            FilePath = filePath;
            LineNumber = lineNumber;
        }

        public Type Type { get; }
        public LogLevel Level { get; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public string MemberName { get; }
        public string FilePath { get; }
        public int LineNumber { get; }
        public bool IsUnsafe { get; private set; }

        /// <summary>
        /// The message is overwritten and not appended, so the last WithMessage call wins.
        /// </summary>
        public LogEntryBuilder WithMessage(string message)
        {
            Message = message;
            return this;
        }

        /// <summary>
        /// The text is formatted with the invariant culture, so "{0:F1}" with 2.5 gives "2.5" in
        /// every locale. A format that does not match its arguments throws FormatException.
        /// </summary>
        public LogEntryBuilder WithMessage(string format, params object[] args)
        {
            Message = string.Format(CultureInfo.InvariantCulture, format, args);
            return this;
        }

        /// <summary>
        /// Only one exception is kept, and a later call replaces it.
        /// </summary>
        public LogEntryBuilder WithException(Exception exception)
        {
            Exception = exception;
            return this;
        }

        /// <summary>
        /// Marks the entry as holding sensitive data.
        /// </summary>
        public LogEntryBuilder Unsafe()
        {
            // Once set, the flag stays set for this builder.
            IsUnsafe = true;
            return this;
        }

        /// <summary>
        /// Writes the entry.
        /// </summary>
        public void Log()
        {
            // Log does not reset the builder, so each call hands the same entry to the logger
            // again.
            _logger.Write(this);
        }
    }
}
