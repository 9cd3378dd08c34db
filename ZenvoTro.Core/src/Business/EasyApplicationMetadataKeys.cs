/*
 * Key names for looking up application metadata entries: command-line templates for setup, update
 * and launch, uninstall registry key and display name, a non-admin flag and a minimum OS version.
 */
namespace ZenvoTro.Core.Business
{
    public static class EasyApplicationMetadataKeys
    {
        public const string SetupCommandLineTemplate = "setupCommandLine";
        public const string UpdateCommandLineTemplate = "updateCommandLine";
        public const string LaunchCommandLineTemplate = "launchCommandLine";
        public const string UninstallRegistryKey = "uninstallKey";
        public const string UninstallRegistryDisplayName = "uninstallDisplayName";
        public const string NonAdmin = "nonAdmin";
        public const string MinOsVersion = "minOsVersion";
    }
}
