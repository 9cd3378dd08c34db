/*
 * Command that runs a plain action synchronously; with no predicate it can always execute.
 */
using System;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A command running an action.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// No watcher reaches the base, so CanExecuteChanged comes only from the command manager's
        /// requery suggestions.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public override void Execute(object parameter)
        {
            _execute();
        }
    }
}
