/*
 * Level methods take the caller's member, file and line and return a LogEntryBuilder for that
 * level. The builder is filled fluently, and its Log call passes it back to this logger's Write.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Writes log entries for a type. Each level method starts an entry, which <see cref="LogEntryBuilder.Log"/> writes.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// The type the entries are logged for, copied into each entry's Type.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Callers leave out the three parameters, and the compiler fills in the calling member
        /// name, source file path and line number. Passing them explicitly overrides that. Each of
        /// the seven level methods follows this pattern.
        /// </summary>
        LogEntryBuilder Verbose([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        LogEntryBuilder Trace([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        LogEntryBuilder Debug([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        LogEntryBuilder Info([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        LogEntryBuilder Warning([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        LogEntryBuilder Error([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);
        LogEntryBuilder Fatal([CallerMemberName] string memberName = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0);

        /// <summary>
        /// LogEntryBuilder.Log calls this with itself, so an entry reaches the logger only when Log
        /// is called.
        /// </summary>
        void Write<T>(T entry)
            where T : ILogEntry;
    }
}
