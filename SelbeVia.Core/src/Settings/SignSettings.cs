/*
 * Settings section named "Sign"; ApplicationCode carries the Protect attribute and
 * TemporaryFolderPath does not.
 */
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Core.Settings
{
    [SettingsSection("Sign")]
    public class SignSettings : IGlobalSettingsSection
    {
        [Protect]
        public string ApplicationCode { get; set; }
        public string TemporaryFolderPath { get; set; }
    }
}
