/*
 * Command that can always execute and hands its parameter, cast to T, to the action.
 */
using System;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A command running an action on its parameter.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // A parameter of another type throws InvalidCastException; null throws when T is a
            // value type.
            _execute((T)parameter);
        }
    }
}
