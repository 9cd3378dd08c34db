using System;
using ZenvoTro.Core;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Tells the commands to evaluate again whether they can execute.
    /// </summary>
    public class CommandManagerService : ICommandManagerService
    {
        public event EventHandler RequerySuggested;

        public void InvalidateRequerySuggested()
        {
            // Reaches the CanExecuteChanged handlers of every command once this service is set on
            // DelegateCommandBase.
            RequerySuggested?.Invoke(this, EventArgs.Empty);
        }
    }
}
