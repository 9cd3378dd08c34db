using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Values for this class are read and written under the section name "Advanced".
    /// </summary>
    [SettingsSection("Advanced")]
    public class AdvancedSettings : IGlobalSettingsSection
    {
        public bool EnableHonestErrors { get; set; }

        /// <summary>
        ///   Gets or sets the path to post files configuration override file.
        ///   Path can be absolute or relative to the configuration file parent directory.
        /// </summary>
        public string PostFilesJsonConfigurationOverridePath { get; set; }
    }
}
