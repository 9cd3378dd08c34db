/*
 * Stores the NeverUpdate and SkipSignaturePinnedKeyCheck flags in the "Update" global settings
 * section; both default to false.
 */
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Business
{
    [SettingsSection("Update")]
    public class UpdateSettings : IGlobalSettingsSection
    {
        public bool NeverUpdate { get; set; }
        public bool SkipSignaturePinnedKeyCheck { get; set; }
    }
}
