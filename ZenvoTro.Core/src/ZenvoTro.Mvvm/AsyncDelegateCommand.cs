using System;
using System.Threading.Tasks;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A command running an asynchronous action. It cannot execute while its action runs.
    /// </summary>
    public class AsyncDelegateCommand : DelegateCommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private bool _isExecuting;

        public AsyncDelegateCommand(Func<Task> execute, Func<bool> canExecute = null, ObservableWatcher watcher = null)
            : base(watcher)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            // Returns false while the action runs, so a bound control cannot start it a second
            // time.
            return !_isExecuting && (_canExecute == null || _canExecute());
        }

        public override async void Execute(object parameter)
        {
            await ExecuteAsync();
        }

        /// <summary>
        /// Runs the action and completes when it does.
        /// </summary>
        public async Task ExecuteAsync()
        {
            // Set before notifying so the requery already sees the command as busy.
            _isExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await _execute();
            }
            finally
            {
                // Reset in finally so a failing or cancelled action does not leave the command
                // disabled.
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }
    }
}
