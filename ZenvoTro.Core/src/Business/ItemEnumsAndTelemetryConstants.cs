using System;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Actions that can be carry out on a folder or one or more of its contents.
    /// </summary>
    [Flags]
    public enum ItemActions
    {
        /// <summary>
        /// None is 0, and HasFlag(None) is always true, so test for None with equality.
        /// </summary>
        None = 0,
        /// <summary>
        /// One bit per action; bits 0 to 26 are used, so bits 27 to 30 stay free before the sign
        /// bit.
        /// </summary>
        CreateFolder = 1 << 0,
        CreateMemo = 1 << 1,
        Delete = 1 << 2,
        Download = 1 << 3,
        EditFavorites = 1 << 4,
        EditProperties = 1 << 5,
        EasyTransferEdit = 1 << 6,
        Lock = 1 << 7,
        Copy = 1 << 8,
        Move = 1 << 9,
        MoveTarget = 1 << 10,
        Office365Edit = 1 << 11,
        Office365View = 1 << 12,
        Print = 1 << 13,
        Rename = 1 << 14,
        ShareClassic = 1 << 15,
        ShareCollaborative = 1 << 16,
        ShareDropBox = 1 << 17,
        ShareViewOnly = 1 << 18,
        Unlock = 1 << 19,
        Upload = 1 << 20,
        View = 1 << 21,
        GenerateLink = 1 << 22,
        AddBusinessData = 1 << 23,
        CreateAccess = 1 << 24,
        Properties = 1 << 25,
        ApplyBusinessDataProfile = 1 << 26,
        /// <summary>
        /// -1 has every bit set, so All also covers actions added later.
        /// </summary>
        All = -1
    }

    /// <summary>
    /// Suffix is 0, so it is the default policy.
    /// </summary>
    public enum PathCollisionPolicy
    {
        Suffix,
        Overwrite
    }

    /// <summary>
    /// Mail notification frequency
    /// </summary>
    public enum NotificationRate
    {
        /// <summary>
        /// Numeric order is not frequency order: ASAP is 5, after Monthly.
        /// </summary>
        Never,
        Hourly,
        Daily,
        Weekly,
        Monthly,
        ASAP
    }

    /// <summary>
    /// Type of locking that is currently settings to an item
    /// </summary>
    public enum LockType
    {
        None,
        LockedByMe,
        LockedByOther,
    }

    /// <summary>
    /// Doument status regarding upload
    /// </summary>
    [Flags]
    public enum ItemUploadStatus
    {
        /// <summary>
        /// None is implicitly 0; the others are single bits, so Uploading | Lock is 3.
        /// </summary>
        None,
        Uploading = 1 << 0,
        Lock = 1 << 1,
        Complete = 1 << 2
    }

    /// <summary>
    /// Versionning mode to apply to file upload
    /// </summary>
    public enum VersioningMode
    {
        /// <summary>
        /// Values are explicit, so reordering members does not change them.
        /// </summary>
        None = 0,
        Overwrite = 1,
        Version = 2
    }

    public enum OptionVisibility
    {
        /// <summary>
        /// Values 0, 1 and 2 are exclusive states, not flags.
        /// </summary>
        Hidden = 0,
        Visible = 1,
        ReadOnly = 2
    }

    /// <summary>
    /// Versionning status of an item
    /// </summary>
    public enum VersionType
    {
        /// <summary>
        /// The current version of a versionned file.
        /// </summary>
        None = 0,

        /// <summary>
        /// Current version with at least one historical version
        /// </summary>
        Versioned = 1,

        /// <summary>
        /// A historical version of a file. Those are read only
        /// </summary>
        Version = 2
    }

    /// <summary>
    /// Category strings for the eventCategory argument of TrackEventFireAndForget.
    /// </summary>
    public static class TelemetryCommonCategories
    {
        public const string Account = "Account";
        public const string Share = "Share";
        public const string AllSettings = "All settings";
        public const string NetworkSettings = "Network settings";
        public const string GeneralSettings = "General settings";
        public const string ShareSettings = "Share settings";
        public const string Help = "Help";
        public const string Logs = "Logs";
        public const string Advanced = "Advanced";
    }

    /// <summary>
    /// Nested titles are built by concatenation, so ProxySettings is "Settings/Advanced/Proxy".
    /// </summary>
    public static class TelemetryCommonDocumentTitle
    {
        /// <summary>
        /// Fallback title when no specific document title applies.
        /// </summary>
        public const string UnknownDocumentTitle = "Unknown document title";
        public const string Account = "Account";
        public const string Login = "Login";
        public const string Settings = "Settings";
        public const string GeneralSettings = "Settings/General";
        public const string ShareSettings = "Settings/Share";
        /// <summary>
        /// Evaluates to "Settings/Share/Select Folder".
        /// </summary>
        public const string SelectShareFolder = ShareSettings + "/Select Folder";
        public const string NetworkSettings = "Settings/Network";
        public const string AdvancedSettings = "Settings/Advanced";
        public const string ServerSettings = AdvancedSettings + "/Server";
        public const string ProxySettings = AdvancedSettings + "/Proxy";
        public const string About = "About";
        public const string Help = "Help";
        public const string Notification = "Notification";
    }
}
