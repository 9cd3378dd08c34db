// Stand-in for the Hardcodet.NotifyIcon.Wpf package: the symbol shown in a tray balloon.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
