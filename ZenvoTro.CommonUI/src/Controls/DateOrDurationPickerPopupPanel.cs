using System.Windows;
using System.Windows.Controls;

namespace ZenvoTro.CommonUI.Controls
{
    /// <summary>
    /// The popup of <see cref="DateOrDurationPicker"/>: the duration buttons beside the calendar.
    /// </summary>
    public class DateOrDurationPickerPopupPanel : Border
    {
        private readonly ContentPresenter _content = new ContentPresenter();

        /// <summary>
        /// A DockPanel's last child fills the remaining space, so the calendar presenter must stay
        /// after the left-docked buttons.
        /// </summary>
        public DateOrDurationPickerPopupPanel()
        {
            DurationButtonsPanel = new StackPanel { Margin = new Thickness(4) };
            DockPanel.SetDock(DurationButtonsPanel, Dock.Left);
            Background = SystemColors.WindowBrush;
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new Thickness(1);
            Child = new DockPanel { Children = { DurationButtonsPanel, _content } };
        }

        /// <summary>
        /// The panel holding the duration buttons.
        /// </summary>
        public Panel DurationButtonsPanel { get; }

        /// <summary>
        /// The calendar shown beside the duration buttons.
        /// </summary>
        public object Content
        {
            get => _content.Content;
            set => _content.Content = value;
        }
    }
}
