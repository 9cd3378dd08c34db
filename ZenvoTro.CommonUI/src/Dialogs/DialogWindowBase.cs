/*
 * A WPF window base that drives an IDialogViewModel found in its DataContext. It reports load,
 * first show, Escape, closing and closed to that view model, and closes itself when the view model
 * raises CloseRequested or a footer button with a result is clicked. When IsShownAsDialog is true,
 * the result is delivered through DialogResult; otherwise it is stored in the view model's
 * NonDialogResult and the window is closed. The _viewModel field follows every DataContext change
 * so close handling always targets the current view model, and _isClosed stops a closed window
 * from being shown again.
 */
using ZenvoTro.Mvvm;
using System.Windows.Data;
using System;
using System.Windows.Interop;
using ZenvoTro.Windows.Win32;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;

namespace ZenvoTro.CommonUI.Dialogs
{
    public class DialogWindowBase : AppWindowBase, IDialogWindow
    {
        public static readonly DependencyProperty FooterBrushProperty = DependencyProperty.Register(nameof(FooterBrush), typeof(System.Windows.Media.Brush), typeof(DialogWindow), new PropertyMetadata(null));

        /// <summary>
        /// The default draws only a 1-unit top edge (left, top, right, bottom = 0, 1, 0, 0), which
        /// separates the footer from the content.
        /// </summary>
        public static readonly DependencyProperty FooterBorderProperty = DependencyProperty.Register(nameof(FooterBorder), typeof(Thickness), typeof(DialogWindow), new PropertyMetadata(new Thickness(0, 1, 0, 0)));

        public static readonly DependencyProperty ButtonStyleConverterProperty = DependencyProperty.Register(nameof(ButtonStyleConverter), typeof(IValueConverter), typeof(DialogWindow), new PropertyMetadata(null));

        /// <summary>
        /// Replaced on every DataContext change. The non-modal close paths write NonDialogResult
        /// through it, so it must be non-null when they run.
        /// </summary>
        private IDialogViewModel _viewModel;
        /// <summary>
        /// Set in OnClosed. IWindow.Show checks it and refuses to reopen the window, and
        /// IWindow.IsClosed exposes it.
        /// </summary>
        private bool _isClosed;

        public DialogWindowBase()
        {
            DataContextChanged += DialogWindow_DataContextChanged;
            Loaded += DialogWindow_Loaded;
            IsVisibleChanged += DialogWindow_IsVisibleChanged;
            SizeChanged += DialogWindow_SizeChanged;
            KeyUp += DialogWindow_KeyUp;
        }

        private void DialogWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape is only reported to the view model; this handler never closes the window
            // itself.
            if (e.Key == Key.Escape)
            {
                (DataContext as IDialogViewModel)?.OnEscapeKeyPressed();
            }
        }

        private void DialogWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Left and Top are derived from the actual size, so the window is placed again after
            // every resize to keep it in the corner.
            if (DataContext is IDialogViewModel viewModel && viewModel.AlignBottomRight)
            {
                PlaceOnBottomRight();
            }
        }

        private void DialogWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Unsubscribing makes this run only the first time the window becomes visible;
                // later shows through IWindow.Show call OnShow themselves.
                IsVisibleChanged -= DialogWindow_IsVisibleChanged;
                IDialogViewModel viewModel = DataContext as IDialogViewModel;
                // A missing view model counts as not topmost, so the toggle still happens.
                if (!(viewModel?.IsTopmost ?? false))
                {
                    //For some reason, ShowDialog().Activate() doesn't work as intended - we need to set the window to topmost
                    Topmost = true;
                    Topmost = false;
                }

                Activate();
                viewModel?.OnShow();
            }
        }

        /// <summary>
        /// Must be set by whoever calls ShowDialog, because WPF throws when DialogResult is set on
        /// a window that was not shown modally.
        /// </summary>
        public bool IsShownAsDialog { get; set; }

        private void DialogWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching the old view model keeps its close requests from closing this window.
            if (e.OldValue is IDialogViewModel oldViewModel)
            {
                oldViewModel.CloseRequested -= ViewModelCloseRequested;
            }

            IDialogViewModel viewModel = e.NewValue as IDialogViewModel;
            _viewModel = viewModel;
            if (viewModel != null)
            {
                viewModel.CloseRequested += ViewModelCloseRequested;
            }
        }

        private void ViewModelCloseRequested(object sender, CloseRequestedEventArgs e)
        {
            // Close requests may come from other threads, so the call is re-entered synchronously
            // on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => ViewModelCloseRequested(sender, e));
                return;
            }

            // In WPF, assigning DialogResult closes a modal window. A null result falls through to
            // the NonDialogResult plus Close path even when the window is modal.
            if (IsShownAsDialog)
            {
                if (e.DialogResult != null)
                {
                    DialogResult = e.DialogResult;
                    return;
                }
            }

            _viewModel.NonDialogResult = e.DialogResult;
            Close();
        }

        private void PlaceOnBottomRight()
        {
            // WorkArea excludes the taskbar. For example, with a work area whose right edge is
            // 1920 and bottom edge is 1040, a 400×300 window gets Left 1520 and Top 740.
            Rect screen = System.Windows.SystemParameters.WorkArea;

            Left = screen.Right - ActualWidth;
            Top = screen.Bottom - ActualHeight;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a dialog view model, none of the setup below is applied.
            if (!(DataContext is IDialogViewModel viewModel))
            {
                return;
            }

            viewModel.OnLoad();

            WindowInteropHelper helper = new WindowInteropHelper(this);
            // Creates the native window handle if it does not exist yet, so the native call below
            // receives a valid handle.
            helper.EnsureHandle();
            IntPtr handle = helper.Handle;
            if (viewModel.HideCloseButton)
            {
                Interop.HideCloseButtonOnWindow(handle);
            }

            if (viewModel.AlignBottomRight)
            {
                // Manual placement stops the startup location from overriding the bottom-right
                // position set by the SizeChanged handler.
                WindowStartupLocation = WindowStartupLocation.Manual;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The view model gets the current DialogResult and the cancel arguments, so it can
            // veto closing by setting Cancel.
            base.OnClosing(e);
            (DataContext as IDialogViewModel)?.OnClosing(DialogResult, e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _isClosed = true;
            // _isClosed is set before this check, so windows without a view model also report
            // themselves as closed.
            if (DataContext is not IDialogViewModel dialogViewModel) return;
            dialogViewModel.CloseRequested -= ViewModelCloseRequested;
            // For non-modal closes DialogResult is null here; the chosen result is in the view
            // model's NonDialogResult.
            dialogViewModel.OnClosed(DialogResult);
        }

        protected void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // The sender's DataContext must be a DialogButton or the cast throws. Buttons with a
            // null DialogResult do nothing here.
            DialogButton dialogButton = (DialogButton)((System.Windows.FrameworkElement)sender).DataContext;
            if (dialogButton.DialogResult != null)
            {
                if (IsShownAsDialog)
                {
                    DialogResult = dialogButton.DialogResult;
                    return;
                }

                _viewModel.NonDialogResult = dialogButton.DialogResult;
                Close();
            }
        }

        void IWindow.Show()
        {
            if (_isClosed)
            {
                throw new InvalidOperationException("Cannot show a closed window");
            }
            // The first time the window becomes visible, DialogWindow_IsVisibleChanged calls OnShow
            bool wasShown = IsLoaded;
            // IsLoaded is read before Show, so it reflects whether the window had been shown
            // before this call.
            Show();

            Activate();
            if (wasShown)
                (DataContext as IDialogViewModel)?.OnShow();
        }

        bool IWindow.IsClosed => _isClosed;

        public System.Windows.Media.Brush FooterBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(FooterBrushProperty); }
            set { SetValue(FooterBrushProperty, value); }
        }

        public Thickness FooterBorder
        {
            get { return (Thickness)GetValue(FooterBorderProperty); }
            set { SetValue(FooterBorderProperty, value); }
        }

        public IValueConverter ButtonStyleConverter
        {
            get { return (IValueConverter)GetValue(ButtonStyleConverterProperty); }
            set { SetValue(ButtonStyleConverterProperty, value); }
        }

        /// <summary>
        /// The explicit IWindow members forward to the matching Window members.
        /// </summary>
        void IWindow.Close() => Close();

        bool IWindow.Activate() => Activate();

        object IWindow.DataContext => DataContext;
    }
}
