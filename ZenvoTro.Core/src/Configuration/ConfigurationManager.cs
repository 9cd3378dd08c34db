using ZenvoTro.Core.Communication;

namespace ZenvoTro.Core.Configuration
{
    /// <summary>
    /// Gives the settings sections by the name they have in settings.json.
    /// </summary>
    public class ConfigurationManager
    {
        /// <summary>
        /// Server calls GetSettings on every read, so the provider must be loaded first, as
        /// ISettingsProvider requires.
        /// </summary>
        private readonly ISettingsProvider _settingsProvider;

        public ConfigurationManager(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Gets the "Server" section.
        /// </summary>
        public ServerSettings Server => _settingsProvider.GetSettings<ServerSettings>();
    }
}
