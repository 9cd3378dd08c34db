/*
 * Builds a fixed-size dialog window entirely in code: a DockPanel whose last child presents the
 * window's DataContext, a dialog view model rendered by its data template, above a footer that
 * lists the view model's RightButtons, aligned right. Each button comes from a template bound to a
 * DialogButton's text, default and cancel flags and command. When a button loads,
 * ButtonStyleConverter may give it a style. The footer's background and border thickness are bound
 * to the window's own FooterBrush and FooterBorder, not to the view model.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ZenvoTro.Mvvm;

namespace ZenvoTro.CommonUI.Dialogs
{
    /// <summary>
    /// A dialog window: the view of its <see cref="DialogViewModelBase"/> (found by its data template) above a footer
    /// holding the view model's buttons.
    /// </summary>
    public class DialogWindow : DialogWindowBase
    {
        public DialogWindow()
        {
            // Sized to its content and not resizable, so the view model's view decides the
            // dialog's size.
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Path bindings resolve against DataContext, so the title shows the view model's Title
            // once a DialogViewModelBase is the DataContext.
            SetBinding(TitleProperty, nameof(DialogViewModelBase.Title));

            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentProperty, new Binding(nameof(DialogButton.Text)));
            button.SetBinding(Button.IsDefaultProperty, new Binding(nameof(DialogButton.IsDefault)));
            button.SetBinding(Button.IsCancelProperty, new Binding(nameof(DialogButton.IsCancel)));
            button.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(DialogButton.Command)));
            button.SetValue(MarginProperty, new Thickness(8, 0, 0, 0));
            button.SetValue(MinWidthProperty, 80.0);
            // Besides running the bound command, each click is also routed to OnButtonClick.
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
            // If ButtonStyleConverter is null or gives no Style, the button keeps its default
            // look.
            button.AddHandler(LoadedEvent, new RoutedEventHandler(ApplyButtonStyle));

            var buttonsPanel = new FrameworkElementFactory(typeof(StackPanel));
            buttonsPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var buttons = new ItemsControl
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(12),
                ItemTemplate = new DataTemplate(typeof(DialogButton)) { VisualTree = button },
                ItemsPanel = new ItemsPanelTemplate(buttonsPanel)
            };
            buttons.SetBinding(ItemsControl.ItemsSourceProperty, nameof(DialogViewModelBase.RightButtons));

            var footer = new Border { Child = buttons, BorderBrush = SystemColors.ActiveBorderBrush };
            // Source is the window itself because the DataContext is the view model, while
            // FooterBrush and FooterBorder belong to the window.
            footer.SetBinding(Border.BackgroundProperty, new Binding(nameof(FooterBrush)) { Source = this });
            footer.SetBinding(Border.BorderThicknessProperty, new Binding(nameof(FooterBorder)) { Source = this });
            DockPanel.SetDock(footer, Dock.Bottom);

            var view = new ContentPresenter();
            // A binding with no path hands the presenter the DataContext itself, so the view
            // model's data template renders it.
            view.SetBinding(ContentPresenter.ContentProperty, new Binding());

            // Order matters: the footer docks to the bottom first, and the last child, the view,
            // fills the remaining space.
            Content = new DockPanel { Children = { footer, view } };
        }

        private void ApplyButtonStyle(object sender, RoutedEventArgs e)
        {
            if (ButtonStyleConverter?.Convert(sender, typeof(Style), null, CultureInfo.CurrentUICulture) is Style style)
            {
                ((Button)sender).Style = style;
            }
        }
    }
}
