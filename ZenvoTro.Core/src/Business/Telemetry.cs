/*
 * Shared string constants for telemetry. TelemetryCommonActions holds action labels and
 * TelemetryCommonNames holds feature labels. Helper methods turn booleans and cultures into these
 * labels, so a call site does not build the strings itself.
 */
using System.Globalization;

namespace ZenvoTro.Core.Business
{
    public static class TelemetryCommonActions
    {
        public const string Enabled = "Enabled";
        public const string Disabled = "Disabled";
        public const string Modified = "Modified";
        public const string Updated = "Updated";
        public const string Completed = "Completed";
        public const string Failed = "Failed";
        public const string Canceled = "Canceled";
        public const string Added = "Added";
        public const string Deleted = "Deleted";
        public const string Selected = "Selected";
        public const string Searched = "Searched";
        public const string Filtered = "Filtered";

        public const string Shown = "Shown";
        public const string Hidden = "Hidden";
        /// <summary>
        /// This value holds a space, unlike the single-word actions above it.
        /// </summary>
        public const string TriggeredBy = "Triggered by";
        public const string Started = "Started";
        public const string Paused = "Paused";
        public const string Resumed = "Resumed";
        public const string Connected = "Connected";

        /// <summary>
        /// Maps true to "Enabled" and false to "Disabled"; for example, a toggle switched on
        /// reports Enabled.
        /// </summary>
        public static string GetDisplayName(bool value)
        {
            return value ? Enabled : Disabled;
        }

        /// <summary>
        /// Maps true to "Shown" and false to "Hidden".
        /// </summary>
        public static string GetVisibilityName(bool value)
        {
            return value ? Shown : Hidden;
        }
    }

    /// <summary>
    /// Names are readable phrases, several of which contain spaces.
    /// </summary>
    public static class TelemetryCommonNames
    {
        public const string Login = "Login";
        public const string Logout = "Logout";
        public const string DownloadLimit = "Download limit";
        public const string UploadLimit = "Upload limit";
        public const string DefaultProxy = "Default proxy";
        public const string CustomProxy = "Custom proxy";
        public const string CheckForUpdate = "Check for update";
        public const string LaunchOnStartUp = "Launch on startup";
        public const string QuitApplication = "Quit application";
        public const string DocumentationAccess = "Documentation access";
        public const string ExportLogs = "Export logs";
        public const string DebugLog = "Debug log";
        public const string OpenDataFolder = "Open data folder";

        /// <summary>
        /// Builds the label from CultureInfo.EnglishName, so fr-FR gives "Language French
        /// (France)"; a null culture throws NullReferenceException.
        /// </summary>
        public static string GetDisplayName(CultureInfo culture) => $"Language {culture.EnglishName}";
    }
}
