using System;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Carries the result with which a dialog view model asks its window to close.
    /// </summary>
    public class CloseRequestedEventArgs : EventArgs
    {
        public CloseRequestedEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }

        /// <summary>
        /// Null is kept as given; it is not turned into false.
        /// </summary>
        public bool? DialogResult { get; }
    }
}
