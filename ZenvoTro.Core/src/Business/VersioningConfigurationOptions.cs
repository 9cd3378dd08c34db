/*
 * Carries the VersioningMode held by ConfigurationInfo.Versioning.
 */
namespace ZenvoTro.Core.Business
{
    public class VersioningConfigurationOptions
    {
        public VersioningMode Mode { get; set; }
    }
}
