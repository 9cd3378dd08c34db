using System;
using System.ComponentModel;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// The view model of a dialog window, told by the window of what happens to it.
    /// </summary>
    public interface IDialogViewModel
    {
        /// <summary>
        /// Raised when the view model asks its window to close.
        /// </summary>
        event EventHandler<CloseRequestedEventArgs> CloseRequested;

        /// <summary>
        /// The result the window closed with when it was not shown as a modal dialog.
        /// </summary>
        bool? NonDialogResult { get; set; }

        bool AlignBottomRight { get; }

        bool IsTopmost { get; }

        bool HideCloseButton { get; }

        void OnLoad();

        void OnShow();

        /// <summary>
        /// DialogViewModelBase answers by asking to close with false.
        /// </summary>
        void OnEscapeKeyPressed();

        /// <summary>
        /// Handlers set e.Cancel to keep the window open; the result is the one the window is
        /// closing with.
        /// </summary>
        void OnClosing(bool? dialogResult, CancelEventArgs e);

        void OnClosed(bool? dialogResult);
    }
}
