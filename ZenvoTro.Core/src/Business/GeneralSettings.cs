/*
 * Keeps the Language value in the "General" global settings section.
 */
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Business
{
    [SettingsSection("General")]
    public class GeneralSettings : IGlobalSettingsSection
    {
        public string Language { get; set; }
    }
}
