using System;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// A log entry.
    /// </summary>
    public interface ILogEntry
    {
        /// <summary>
        /// Gets the type the entry is logged for.
        /// </summary>
        Type Type { get; }

        LogLevel Level { get; }
        string Message { get; }
        Exception Exception { get; }
        /// <summary>
        /// MemberName, FilePath and LineNumber give the caller's place, filled by the caller-info
        /// attributes of ILogger.
        /// </summary>
        string MemberName { get; }
        string FilePath { get; }
        int LineNumber { get; }

        /// <summary>
        /// Gets whether the entry may hold sensitive data, and is written only when the logger allows it.
        /// </summary>
        bool IsUnsafe { get; }
    }
}
