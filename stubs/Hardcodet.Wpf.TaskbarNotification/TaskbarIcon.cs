// Stand-in for the Hardcodet.NotifyIcon.Wpf package: the WPF element of a notification-area icon, with the balloon
// members the project calls. Plain stand-in: it draws no balloon, it takes each one as shown at once.
using System.Windows;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly RoutedEvent TrayBalloonTipShownEvent = EventManager.RegisterRoutedEvent(
            nameof(TrayBalloonTipShown), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent TrayBalloonTipClickedEvent = EventManager.RegisterRoutedEvent(
            nameof(TrayBalloonTipClicked), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>
        /// Raised when a balloon tip is shown.
        /// </summary>
        public event RoutedEventHandler TrayBalloonTipShown
        {
            add { AddHandler(TrayBalloonTipShownEvent, value); }
            remove { RemoveHandler(TrayBalloonTipShownEvent, value); }
        }

        /// <summary>
        /// Raised when the user clicks a balloon tip.
        /// </summary>
        public event RoutedEventHandler TrayBalloonTipClicked
        {
            add { AddHandler(TrayBalloonTipClickedEvent, value); }
            remove { RemoveHandler(TrayBalloonTipClickedEvent, value); }
        }

        /// <summary>
        /// Shows a balloon tip with <paramref name="title"/>, <paramref name="message"/> and <paramref name="symbol"/>.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            RaiseEvent(new RoutedEventArgs(TrayBalloonTipShownEvent, this));
        }
    }
}
