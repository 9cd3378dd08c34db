using System;
using System.Collections.Generic;
using System.Linq;
using ZenvoTro.Core;
using ZenvoTro.Core.Logging;

namespace ZenvoTro.Business.ShellExtensionListener
{
    /// <summary>
    /// Base class of the listener of the shell extension: it gathers the items the extension asks to refresh
    /// and notifies the shell of them at each tick of the notification timer.
    /// </summary>
    public abstract class ShellExtensionListenerBase
    {
        private readonly ITimer _notificationTimer;
        private readonly ILogger _logger;
        /// <summary>
        /// Paths to notify, each with whether to notify recursively. Keys ignore case, so
        /// differently cased paths merge.
        /// </summary>
        private readonly Dictionary<string, bool> _pendingNotifications = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        protected ShellExtensionListenerBase(ITimer notificationTimer, ILoggerFactory loggerFactory)
        {
            _notificationTimer = notificationTimer;
            _notificationTimer.Elapsed += OnNotificationTimerElapsed;
            _logger = loggerFactory.CreateLogger<ShellExtensionListenerBase>();
        }

        public virtual void Start()
        {
            _notificationTimer.Start();
        }

        public virtual void Stop()
        {
            _notificationTimer.Stop();
        }

        /// <summary>
        /// Tells the shell extension to read its configuration again.
        /// </summary>
        public abstract void RefreshShellConfiguration();

        /// <summary>
        /// Tells the shell that an item changed.
        /// </summary>
        protected abstract void NotifyItemChanged(string path, bool recursive);

        /// <summary>
        /// Tells whether the user is renaming a folder in the Explorer tree, which a notification would interrupt.
        /// </summary>
        protected abstract bool IsUserEditingFolderNameInExplorerTreeView();

        /// <summary>
        /// Handles a message of the shell extension.
        /// </summary>
        /// <returns>The reply to send, or <see langword="null"/>.</returns>
        protected object ProcessMessage(ShellExtensionMessage message)
        {
            // Requests are merged until the next tick; a path asked for both ways is notified
            // once, recursively.
            if (message?.Path != null)
            {
                lock (_pendingNotifications)
                {
                    _pendingNotifications.TryGetValue(message.Path, out var recursive);
                    _pendingNotifications[message.Path] = recursive || message.Recursive;
                }
            }

            return null;
        }

        private void OnNotificationTimerElapsed(object sender, EventArgs e)
        {
            List<KeyValuePair<string, bool>> notifications;
            lock (_pendingNotifications)
            {
                // While the user renames a folder, pending paths are kept for a later tick, not
                // dropped.
                if (_pendingNotifications.Count == 0 || IsUserEditingFolderNameInExplorerTreeView())
                {
                    return;
                }

                // Copied and cleared under the lock, so the shell is notified outside it and
                // requests arriving meanwhile wait for the next tick.
                notifications = _pendingNotifications.ToList();
                _pendingNotifications.Clear();
            }

            foreach (var notification in notifications)
            {
                // A failed path is logged and doesn't stop the others.
                try
                {
                    NotifyItemChanged(notification.Key, notification.Value);
                }
                catch (Exception ex)
                {
                    _logger.Error().WithException(ex).WithMessage("Notifying the shell of a change of {0} failed", notification.Key).Log();
                }
            }
        }
    }
}
