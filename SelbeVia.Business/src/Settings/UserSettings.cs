using ZenvoTro.Core.Configuration;

namespace SelbeVia.Business.Settings
{
    /// <summary>
    /// The client the application code belongs to, as the signing server describes it.
    /// </summary>
    [SettingsSection("User")]
    public class UserSettings : IGlobalSettingsSection
    {
        /// <summary>
        /// RegistrationService overwrites all three on each registration; they are stored under the
        /// "User" section.
        /// </summary>
        public string Name { get; set; }
        public string Support { get; set; }
        public string CGU { get; set; }
    }
}
