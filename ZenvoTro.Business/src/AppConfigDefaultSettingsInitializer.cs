/*
 * Sets a default server URL when ServerSettings has a null or empty ServerUrl and leaves any
 * configured value unchanged.
 */
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Business
{
    public class AppConfigDefaultSettingsInitializer : IDefaultSettingsInitializer
    {
        public void InitializeDefaults(ISettingsProvider settingsProvider)
        {
            var serverSettings = settingsProvider.GetSettings<ServerSettings>();
            if (string.IsNullOrEmpty(serverSettings.ServerUrl))
            {
                serverSettings.ServerUrl = "https://sharing.fileshare.example";
            }
        }
    }
}
