/*
 * Shows notifications as tray balloon tips on a TaskbarIcon, keeping at most one pending click
 * action. Notify moves itself onto the icon's dispatcher, fills in the application display name as
 * a default title, stores the click action and shows the balloon. The click handler consumes that
 * stored action once. This implementation has no notification-center registration.
 */
using System;
using Hardcodet.Wpf.TaskbarNotification;
using ZenvoTro.Localization;
using System.Diagnostics.CodeAnalysis;
using ZenvoTro.Core.Notifications;
using ZenvoTro.Util;
using ZenvoTro.Core.Configuration;
using BalloonIcon = Hardcodet.Wpf.TaskbarNotification.BalloonIcon;
using System.Windows;

namespace ZenvoTro.CommonUI.Services
{
    public class LegacyNotificationService : INotificationService
    {
        private readonly TaskbarIcon _taskBarIcon;
        private readonly IAppInfoProvider _appInfoProvider;
        private Action _balloonShownHandler;
        private Action _balloonClickAction;

        public LegacyNotificationService(TaskbarIcon taskBarIcon, IAppInfoProvider appInfoProvider)
        {
            _taskBarIcon = taskBarIcon;
            _taskBarIcon.TrayBalloonTipShown += TrayBalloonTipShown;
            _taskBarIcon.TrayBalloonTipClicked += TrayBalloonTipClicked;
            _appInfoProvider = appInfoProvider;
        }

        protected void TrayBalloonTipClicked(object sender, RoutedEventArgs e)
        {
            // The action is read and cleared before it is invoked, so it runs at most once, and a
            // Notify made inside the action is not wiped out.
            Action balloonClickAction = _balloonClickAction;
            _balloonClickAction = null;
            balloonClickAction?.Invoke();
        }

        protected void TrayBalloonTipShown(object sender, RoutedEventArgs e)
        {
            Action balloonShownHandler = _balloonShownHandler;
            _balloonShownHandler = null;
            balloonShownHandler?.Invoke();
        }

        public void Notify(string text, string title = null, NotificationType type = NotificationType.Information, Action clickAction = null, int? timeout = null)
        {
            if (!_taskBarIcon.Dispatcher.CheckAccess())
            {
                // Calls from other threads are queued asynchronously on the icon's dispatcher and
                // return at once.
                Action notifyAction = () => Notify(text, title, type, clickAction, timeout);
                _taskBarIcon.Dispatcher.BeginInvoke(notifyAction);
                return;
            }
            title = title ?? _appInfoProvider.DisplayName;
            // Each call replaces the pending action, so clicking an older balloon runs the most
            // recent action, or none at all.
            _balloonClickAction = clickAction;

            ShowBalloon(text, type, title, timeout);
        }

        protected virtual void ShowBalloon(string text, NotificationType type, string title, int? timeout)
        {
            // The enum is converted by its numeric value, so NotificationType members must line up
            // with BalloonIcon members.
            BalloonIcon icon = (BalloonIcon)type;
            _taskBarIcon.ShowBalloonTip(title, text, icon);
        }

        public void NotifyBusinessError(string errorString, string errorTitle, bool withViewButton = true)
        {
            // Shown as an error balloon with no click action.
            Notify(errorString, errorTitle, NotificationType.Error, null);
        }

        public void RegisterToNotificationCenter() { }

        public void UnregisterFromNotificationCenter() { }
    }
}
