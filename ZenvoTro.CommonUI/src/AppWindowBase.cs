using System.Windows;

namespace ZenvoTro.CommonUI
{
    /// <summary>
    /// Base of the application's windows.
    /// </summary>
    public class AppWindowBase : Window
    {
    }
}
