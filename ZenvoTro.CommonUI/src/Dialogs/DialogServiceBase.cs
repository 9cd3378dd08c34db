/*
 * Shows message boxes and dialog view models in modal windows that subclasses create through
 * CreateWindow. Both public methods first move onto the application's dispatcher thread. They then
 * go through Show, which sets the view model as DataContext, either at once or on
 * SourceInitialized. Show then picks an owner window and blocks in ShowDialog. For messages, a
 * MessageDialogViewModel gets its buttons from the requested button set. A DataTemplate built in
 * code and placed in the window's resources renders it as an icon beside wrapped text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ZenvoTro.Mvvm;

namespace ZenvoTro.CommonUI.Dialogs
{
    /// <summary>
    /// Shows messages and dialog view models in modal windows made by <see cref="CreateWindow"/>, owned by the active window.
    /// </summary>
    public abstract class DialogServiceBase<TWindow> : IDialogService
        where TWindow : DialogWindowBase
    {
        /// <summary>
        /// Makes a new window for a dialog.
        /// </summary>
        protected abstract TWindow CreateWindow();

        public MessageDialogResult ShowMessage(string message, string title = null, MessageDialogType image = MessageDialogType.Information,
            MessageDialogButton button = MessageDialogButton.OK, MessageDialogResult defaultResult = MessageDialogResult.OK,
            MessageDialogResult cancelResult = MessageDialogResult.OK)
        {
            return OnUiThread(() =>
            {
                // Without a title, the main window's title is used, or null when there is no main
                // window.
                var viewModel = new MessageDialogViewModel(message, image) { Title = title ?? Application.Current.MainWindow?.Title };
                // Any button value other than YesNo falls back to a lone OK button.
                if (button == MessageDialogButton.YesNo)
                {
                    viewModel.AddButton(MessageDialogResult.Yes, defaultResult, cancelResult);
                    viewModel.AddButton(MessageDialogResult.No, defaultResult, cancelResult);
                }
                else
                {
                    viewModel.AddButton(MessageDialogResult.OK, defaultResult, cancelResult);
                }

                var window = CreateWindow();
                // The template is keyed by data type, so WPF finds it implicitly for
                // MessageDialogViewModel content, but only inside this window.
                window.Resources.Add(new DataTemplateKey(typeof(MessageDialogViewModel)), CreateMessageTemplate());
                Show(window, viewModel, false);
                // Result stays null when the window closes without a button choice, for example
                // through its close box. cancelResult then stands in.
                return viewModel.Result ?? cancelResult;
            });
        }

        /// <summary>
        /// Shows the view model in a modal window; with <paramref name="lazyLoad"/>, the view model is set on the window
        /// only when its native window is made, just before it shows.
        /// </summary>
        public bool? ShowDialog(DialogViewModelBase viewModel, bool lazyLoad = false)
        {
            return OnUiThread(() => Show(CreateWindow(), viewModel, lazyLoad));
        }

        private static bool? Show(TWindow window, DialogViewModelBase viewModel, bool lazyLoad)
        {
            if (lazyLoad)
            {
                // SourceInitialized fires once the native window handle exists, before the window
                // appears. Bindings to the view model therefore only start then.
                window.SourceInitialized += (s, e) => window.DataContext = viewModel;
            }
            else
            {
                window.DataContext = viewModel;
            }

            // The active window is preferred, so a dialog opened from another dialog stacks over
            // it. Failing that, the main window is used.
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            // A window never owns itself, and a hidden window is never used as owner. For example,
            // with the main window hidden and nothing active, the dialog centers on screen.
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            window.IsShownAsDialog = true;
            // Blocks until the window closes and returns its DialogResult.
            return window.ShowDialog();
        }

        private static T OnUiThread<T>(Func<T> function)
        {
            var dispatcher = Application.Current.Dispatcher;
            // The function runs directly when already on the UI thread. Otherwise Invoke blocks
            // the caller until the dispatcher has run it, so a background thread still gets the
            // modal result.
            return dispatcher.CheckAccess() ? function() : dispatcher.Invoke(function);
        }

        /// <summary>
        /// Builds the view in code: a 32-wide icon aligned to the top, and the message 12 units to
        /// its right. The message wraps at 420 units and sits vertically centered. Both are laid
        /// out in a horizontal panel with a 16-unit margin.
        /// </summary>
        private static DataTemplate CreateMessageTemplate()
        {
            var icon = new FrameworkElementFactory(typeof(Image));
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(MessageDialogViewModel.Icon)));
            icon.SetValue(FrameworkElement.WidthProperty, 32.0);
            icon.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);

            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(MessageDialogViewModel.Message)));
            text.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            text.SetValue(FrameworkElement.MaxWidthProperty, 420.0);
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(12, 0, 0, 0));
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetValue(FrameworkElement.MarginProperty, new Thickness(16));
            panel.AppendChild(icon);
            panel.AppendChild(text);
            return new DataTemplate(typeof(MessageDialogViewModel)) { VisualTree = panel };
        }
    }
}
