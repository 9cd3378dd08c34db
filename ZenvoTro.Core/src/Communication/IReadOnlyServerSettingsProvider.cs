namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Gives the current server settings.
    /// </summary>
    public interface IReadOnlyServerSettingsProvider
    {
        /// <summary>
        /// WebSocketServerEventListener calls this on each IsEnabled read instead of caching the
        /// result.
        /// </summary>
        IReadOnlyServerSettings GetSettings();
    }
}
