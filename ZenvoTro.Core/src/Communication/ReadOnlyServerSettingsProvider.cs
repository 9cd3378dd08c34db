/*
 * Exposes server settings through a read-only interface by asking the wrapped settings provider
 * for its ServerSettings object on each GetSettings call.
 */
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Communication
{
    public class ReadOnlyServerSettingsProvider : IReadOnlyServerSettingsProvider
    {
        private readonly ISettingsProvider _settingsProvider;

        public ReadOnlyServerSettingsProvider(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public IReadOnlyServerSettings GetSettings()
        {
            return _settingsProvider.GetSettings<ServerSettings>();
        }
    }
}
