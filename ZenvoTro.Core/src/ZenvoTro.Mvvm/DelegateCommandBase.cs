using System;
using System.Windows.Input;
using ZenvoTro.Core;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Base of the commands. <see cref="CanExecuteChanged"/> is raised when the command manager service
    /// suggests a requery, and when a property watched by the command's <see cref="ObservableWatcher"/> changes.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// Static: one command manager service serves every command.
        /// </summary>
        private static ICommandManagerService _commandManagerService;
        private static event EventHandler RequerySuggested;

        private EventHandler _canExecuteChanged;

        protected DelegateCommandBase(ObservableWatcher watcher = null)
        {
            if (watcher != null)
            {
                watcher.Changed += (sender, e) => RaiseCanExecuteChanged();
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                // Each handler also joins the static requery event, so one requery suggestion
                // reaches the handlers of every command.
                RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Sets the service whose requery suggestions make every command raise <see cref="CanExecuteChanged"/>.
        /// </summary>
        public static void SetCommandManagerService(ICommandManagerService commandManagerService)
        {
            if (_commandManagerService != null)
            {
                // Detaching the old service first keeps a second call from raising each requery
                // twice.
                _commandManagerService.RequerySuggested -= OnRequerySuggested;
            }

            _commandManagerService = commandManagerService;

            if (_commandManagerService != null)
            {
                _commandManagerService.RequerySuggested += OnRequerySuggested;
            }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> for this command.
        /// </summary>
        protected void RaiseCanExecuteChanged()
        {
            // Only this command's handlers are told, unlike on a requery suggestion.
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static void OnRequerySuggested(object sender, EventArgs e)
        {
            // For these calls the sender is the command manager service, not the command.
            RequerySuggested?.Invoke(sender, e);
        }
    }
}
