/*
 * Stores the device Id in the "Device" global settings section.
 */
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Business
{
    [SettingsSection("Device")]
    public class DeviceSettings : IGlobalSettingsSection
    {
        public string Id { get; set; }
    }
}
