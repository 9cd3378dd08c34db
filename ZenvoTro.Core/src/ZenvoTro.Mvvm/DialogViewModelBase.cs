using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Unity;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Base of the view models shown in a dialog window.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
    {
        private string _title;

        public event EventHandler<CloseRequestedEventArgs> CloseRequested;

        /// <summary>
        /// The automation id of the dialog window.
        /// </summary>
        public abstract string WindowAutomationId { get; }

        /// <summary>
        /// Set by the container when the view model is built up after construction, so it is null
        /// inside the constructor.
        /// </summary>
        [Dependency]
        public IAppInfoProvider AppInfoProvider { get; set; }

        public string Title
        {
            get => _title;
            // Raises PropertyChanged only when the title differs.
            set => Set(ref _title, value);
        }

        /// <summary>
        /// The buttons shown at the right of the dialog's footer.
        /// </summary>
        public ObservableCollection<DialogButton> RightButtons { get; } = new ObservableCollection<DialogButton>();

        public bool? NonDialogResult { get; set; }

        public virtual bool AlignBottomRight => false;

        public virtual bool IsTopmost => false;

        public virtual bool HideCloseButton => false;

        public virtual void OnLoad()
        {
        }

        public virtual void OnShow()
        {
        }

        /// <summary>
        /// Closes the dialog as cancelled.
        /// </summary>
        public virtual void OnEscapeKeyPressed()
        {
            // Escape counts as cancel: the window is asked to close with false.
            OnCloseRequested(false);
        }

        /// <summary>
        /// Set e.Cancel to keep the window open.
        /// </summary>
        public virtual void OnClosing(bool? dialogResult, CancelEventArgs e)
        {
        }

        public virtual void OnClosed(bool? dialogResult)
        {
        }

        /// <summary>
        /// Asks the window to close with the given result.
        /// </summary>
        protected void OnCloseRequested(bool? dialogResult)
        {
            // Does nothing when no window listens.
            CloseRequested?.Invoke(this, new CloseRequestedEventArgs(dialogResult));
        }
    }
}
