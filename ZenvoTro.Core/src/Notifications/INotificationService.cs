using System;

namespace ZenvoTro.Core.Notifications
{
    /// <summary>
    /// Shows notifications to the user outside of the application's windows.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Shows a notification.
        /// </summary>
        /// <param name="text">The text shown.</param>
        /// <param name="title">The title; the application's name when null.</param>
        /// <param name="type">The kind of notification.</param>
        /// <param name="clickAction">The action run when the user clicks the notification.</param>
        /// <param name="timeout">The time in seconds after which the notification expires.</param>
        void Notify(string text, string title = null, NotificationType type = NotificationType.Information, Action clickAction = null, int? timeout = null);

        /// <summary>
        /// Shows an error, with a button to export the logs and, if asked, a button to view it.
        /// </summary>
        void NotifyBusinessError(string errorString, string errorTitle, bool withViewButton = true);

        /// <summary>
        /// Starts receiving the user's actions on the notifications.
        /// </summary>
        void RegisterToNotificationCenter();

        /// <summary>
        /// Removes the notifications and stops receiving the user's actions on them.
        /// </summary>
        void UnregisterFromNotificationCenter();
    }
}
