/*
 * Groups the server's per-feature configuration. Each feature is wrapped in
 * ConfigurationOptions<T>, which pairs an Enabled flag with that feature's option object.
 */
using ZenvoTro.Core.Business.Sharing;

namespace ZenvoTro.Core.Business
{
    public class ConfigurationInfo
    {
        public ConfigurationOptions<ShareConfigurationOptions> Share { get; set; }
        public ConfigurationOptions<VersioningConfigurationOptions> Versioning { get; set; }
        public ConfigurationOptions<ShareMailClientConfigurationOptions> ShareMailClient { get; set; }
        /// <summary>
        /// Despite the name, HasWatermark holds a full options wrapper, not a boolean.
        /// </summary>
        public ConfigurationOptions<WatermarkConfigurationOptions> HasWatermark { get; set; }
        public ConfigurationOptions<TrashConfigurationOptions> Trash { get; set; }
    }

    /// <summary>
    /// Nothing here links Enabled and Options, so Options can be set while Enabled is false.
    /// </summary>
    public class ConfigurationOptions<T>
    {
        public bool Enabled { get; set; }
        public T Options { get; set; }
    }
}
