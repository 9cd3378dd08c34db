namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// The severity of a log entry, from the most detailed to the most severe.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Values rise with severity, so levels compare as numbers; keep this order.
        /// </summary>
        Verbose,
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
    }
}
