namespace ZenvoTro.Core.Notifications
{
    /// <summary>
    /// The kind of a notification, which sets its icon. The values are those of the tray balloon icons.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Keep these numbers: they are those of the tray balloon icons.
        /// </summary>
        None = 0,
        Information = 1,
        Warning = 2,
        Error = 3
    }
}
