/*
 * Shows Windows toast notifications through ToastContentBuilder and handles their button clicks.
 * Notify builds a toast with a title and text and gives it an expiry and an optional click action.
 * NotifyBusinessError adds an export-logs button and, optionally, a view button. The button
 * arguments come back through OnToastClicked, but only after RegisterToNotificationCenter has
 * subscribed it. Button work runs on the dispatcher service; errors are logged rather than thrown,
 * and subclasses supply the view action.
 */
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Notifications;
using ZenvoTro.Localization;
using ZenvoTro.Mvvm;
using System;
using Microsoft.Toolkit.Uwp.Notifications;
using System.Diagnostics.CodeAnalysis;
using ZenvoTro.Core;

namespace ZenvoTro.CommonUI.Services
{
    public abstract class NotificationServiceBase : INotificationService
    {
        private readonly ILogExporter _logExporter;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITimeService _timeService;
        private readonly ILogger _logger;
        /// <summary>
        /// OnToastClicked matches these button argument strings exactly.
        /// </summary>
        private readonly string _logExportArgument = "export";
        protected readonly string _viewArgument = "view";
        /// <summary>
        /// Default expiry in seconds, used when no timeout is given: 6400 s is 1 h 46 min 40 s.
        /// </summary>
        private const int _timeoutSeconds = 6400;

        public NotificationServiceBase(ILogExporter logExporter, IDispatcherService dispatcherService, ILoggerFactory loggerFactory, ITimeService timeService)
        {
            _logger = loggerFactory.CreateLogger<NotificationServiceBase>();
            _logExporter = logExporter;
            _dispatcherService = dispatcherService;
            _timeService = timeService;
        }

        public void NotifyBusinessError(string errorString, string errorTitle, bool withViewButton = true)
        {
            try
            {
                ToastContentBuilder builder = new ToastContentBuilder();
                builder
                    // Title
                    .AddText(errorTitle)
                    // Description
                    .AddText(errorString)
                    // Export logs button
                    .AddButton(new ToastButton(Strings.LogExportLabel, _logExportArgument));

                if (withViewButton)
                {
                    builder.AddButton(new ToastButton(Strings.ViewLabel, _viewArgument));
                }

                // No timeout or click action is passed here; the buttons are handled through
                // OnToastClicked instead.
                Notify(builder, null, null);
            }
            catch (PlatformNotSupportedException e)
            {
                _logger.Error().WithException(e).WithMessage("The ToastNotification API isn't supported on this OS").Log();
            }


        }

        public void Notify(string text, string title = null, NotificationType type = NotificationType.Information, Action clickAction = null, int? timeout = null)
        {
            try
            {
                ToastContentBuilder builder = new ToastContentBuilder()
                    // Title
                    .AddText(title ?? string.Empty)
                    // Description
                    .AddText(text);

                Notify(builder, timeout, clickAction);
            }
            catch (PlatformNotSupportedException e)
            {
                _logger.Error().WithException(e).WithMessage("The ToastNotification API isn't supported on this OS").Log();
            }
        }

        private void Notify(ToastContentBuilder builder, int? timeout, Action clickAction)
        {
            try
            {
                // The callback configures each toast before it is displayed. For example, a
                // timeout of 30 gives an expiry 30 seconds after _timeService.Now.
                builder.Show(toast =>
                {
                    // Set the notification to expire after the timeout, or default
                    toast.ExpirationTime = _timeService.Now.AddSeconds(timeout ?? _timeoutSeconds);

                    if (clickAction != null)
                    {
                        // The click action is queued on the dispatcher service instead of running
                        // on the thread that raises Activated.
                        toast.Activated += (s, e) => _dispatcherService.BeginInvoke(() => { clickAction(); });
                    }
                });
            }
            catch (Exception e)
            {
                // This catch handles every display error, so the PlatformNotSupportedException
                // handlers in the public methods only see errors raised while the content is
                // built.
                _logger.Error().WithException(e).WithMessage("Error while trying to display notification").Log();
            }
        }

        public void RegisterToNotificationCenter()
        {
            try
            {
                // Removes the application's toasts from the action center before listening for
                // clicks.
                ToastNotificationManagerCompat.History.Clear();
                // Each call adds another handler, so registering twice makes every click run
                // OnToastClicked twice.
                ToastNotificationManagerCompat.OnActivated += OnToastClicked;

            }
            catch (PlatformNotSupportedException e)
            {
                _logger.Error().WithException(e).WithMessage("The ToastNotification API isn't supported on this OS").Log();
            }
            catch (Exception e)
            {
                _logger.Error().WithException(e).WithMessage("Error while trying to register to the windows action center").Log();
            }

        }

        private void OnToastClicked(ToastNotificationActivatedEventArgsCompat e)
        {
            if (e.Argument == _logExportArgument)
            {
                // Errors from the asynchronous export are caught inside the lambda, because
                // nothing else observes the queued task.
                _dispatcherService.BeginInvoke(async () =>
                {
                    try
                    {
                        await _logExporter.PromptExportLogAsync();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error().WithException(ex).WithMessage("Error during log exports").Log();
                    }
                });
            }
            else if (e.Argument == _viewArgument)
            {
                _dispatcherService.BeginInvoke(() =>
                {
                    try
                    {
                        ClickViewAction();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error().WithException(ex).WithMessage("Error during notification view action").Log();
                    }
                });
            }
            else
            {
                // Clicking the toast body, rather than a button, also reaches this branch.
                _logger.Warning().WithMessage("Unknown toast notification argument").Log();
            }
        }

        public void UnregisterFromNotificationCenter()
        {
            try
            {
                // Clear all notifications
                ToastNotificationManagerCompat.History.Clear();
                // Uninstall runs after the history is cleared.
                ToastNotificationManagerCompat.Uninstall();
            }
            catch (PlatformNotSupportedException e)
            {
                _logger.Error().WithException(e).WithMessage("The ToastNotification API isn't supported on this OS").Log();
            }
        }
        
        /// <summary>
        /// Runs on the dispatcher when the view button is clicked; any exception it throws is
        /// logged.
        /// </summary>
        protected abstract void ClickViewAction();
    }
}
