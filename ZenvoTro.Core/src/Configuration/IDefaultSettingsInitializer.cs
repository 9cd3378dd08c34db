namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Fills the settings that are not set yet with their default values.
    /// </summary>
    public interface IDefaultSettingsInitializer
    {
        /// <summary>
        /// The provider is passed in, and it must already be loaded before this is called.
        /// </summary>
        void InitializeDefaults(ISettingsProvider settingsProvider);
    }
}
