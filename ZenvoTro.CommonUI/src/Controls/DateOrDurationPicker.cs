/*
 * Extends the WPF date picker so its drop-down shows, beside the calendar, quick-pick buttons for
 * one week, one month, three months and no end date, each turned into a date counted from the day
 * the control was created. OnApplyTemplate captures the template parts. The first Loaded event
 * then wraps the calendar in a popup panel, hooks selection changes and applies blackout dates,
 * and the buttons are built once that panel loads. Minimum and maximum dates set both the
 * calendar's blackout ranges and which buttons appear. Choosing a button sets SelectedDate, which
 * restyles the buttons and closes the popup.
 */
namespace ZenvoTro.CommonUI.Controls;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZenvoTro.Localization;
using ZenvoTro.Mvvm;
using ZenvoTro.Util;
using Duration = ZenvoTro.Util.Duration;

public class DateOrDurationPicker : DatePicker
{
    private Popup _popup;
    private Button _button;
    private Calendar _calendar;
    /// <summary>
    /// Fixed at construction; every duration button and selection check counts from this date, so
    /// it does not move on while the control stays alive.
    /// </summary>
    private readonly DateTime _today;
    /// <summary>
    /// Maps each displayed quick-pick button to the duration it stands for; replaced on each
    /// rebuild and read by the click and restyle handlers.
    /// </summary>
    private IDictionary<Button, Duration> _durationButtons = new Dictionary<Button, Duration>();
    private static readonly DurationFormatter _durationFormatter = new();

    /// <summary>
    /// Labels come from the shared formatter, and the list keeps the order of _defaultDurations,
    /// which becomes the button order.
    /// </summary>
    private IList<ListChoice<Duration>> DefaultDurations { get; } = _defaultDurations
        .Select(d => new ListChoice<Duration>(d, _durationFormatter.Format(d, true)))
        .ToList();

    public static readonly DependencyProperty CalendarButtonStyleProperty = DependencyProperty.Register(nameof(CalendarButtonStyle), typeof(Style), typeof(DateOrDurationPicker), new PropertyMetadata(null));
    public static readonly DependencyProperty DurationSelectedButtonStyleProperty = DependencyProperty.Register(nameof(DurationSelectedButtonStyle), typeof(Style), typeof(DateOrDurationPicker), new PropertyMetadata(null));
    public static readonly DependencyProperty DurationNormalButtonStyleProperty = DependencyProperty.Register(nameof(DurationNormalButtonStyle), typeof(Style), typeof(DateOrDurationPicker), new PropertyMetadata(null));
    /// <summary>
    /// The default minimum is the day after the type was first initialised; a default value raises
    /// no change callback, so the Loaded handler applies the blackout dates itself.
    /// </summary>
    public static readonly DependencyProperty MinimumDateProperty = DependencyProperty.Register(nameof(MinimumDate), typeof(DateTime?), typeof(DateOrDurationPicker), new PropertyMetadata(DateTime.Today.AddDays(1), MinimumDatePropertyChangedCallback));
    public static readonly DependencyProperty MaximumDateProperty = DependencyProperty.Register(nameof(MaximumDate), typeof(DateTime?), typeof(DateOrDurationPicker), new PropertyMetadata(null, MaximumDatePropertyChangedCallback));
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(DateOrDurationPicker), new PropertyMetadata(new CornerRadius(0)));
    /// <summary>
    /// The default value stands for no end date: clicking its button clears SelectedDate instead of
    /// adding a span.
    /// </summary>
    private static readonly Duration[] _defaultDurations = new[] { Duration.Parse("P1W"), Duration.Parse("P1M"), Duration.Parse("P3M"), default };

    #region constructors
    public DateOrDurationPicker()
    {
        DefaultStyleKey = typeof(DateOrDurationPicker);
        _today = DateTime.Today;
        // Setup needs the template parts, so it waits for the first Loaded event.
        Loaded += DateOrDurationPicker_Loaded;
    }
    #endregion constructors

    #region event handlers
    private static void MinimumDatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DateOrDurationPicker dateTimePick)
            return;

        dateTimePick.RefreshBlackoutDates();
    }

    private static void MaximumDatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DateOrDurationPicker dateTimePick)
            return;

        dateTimePick.RefreshBlackoutDates();
    }
    #endregion event handlers

    #region public methods
    private void RefreshBlackoutDates()
    {
        // Skipped at design time, so the designer shows the calendar without blackout ranges.
        if (DesignerProperties.GetIsInDesignMode(this))
            return;

        // Clearing first makes repeated calls replace the ranges instead of stacking them.
        // Example: a MinimumDate on day 10 blacks out everything through day 9, and a MaximumDate
        // on day 20 blacks out day 21 onwards.
        BlackoutDates.Clear();
        if (MinimumDate.HasValue)
        {
            BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, MinimumDate.Value.AddDays(-1)));
        }

        if (MaximumDate.HasValue)
        {
            BlackoutDates.Add(new CalendarDateRange(MaximumDate.Value.AddDays(1), DateTime.MaxValue));
        }
    }
    #endregion public methods

    #region dependency properties
    /// <summary>
    /// Minimum selectable date
    /// </summary>
    public DateTime? MinimumDate
    {
        get => (DateTime?)GetValue(MinimumDateProperty);
        set => SetValue(MinimumDateProperty, value);
    }

    /// <summary>
    /// Maximum selectable date
    /// </summary>
    public DateTime? MaximumDate
    {
        get => (DateTime?)GetValue(MaximumDateProperty);
        set => SetValue(MaximumDateProperty, value);
    }

    public Style CalendarButtonStyle
    {
        get => (Style)GetValue(CalendarButtonStyleProperty);
        set => SetValue(CalendarButtonStyleProperty, value);
    }

    public Style DurationSelectedButtonStyle
    {
        get => (Style)GetValue(DurationSelectedButtonStyleProperty);
        set => SetValue(DurationSelectedButtonStyleProperty, value);
    }

    public Style DurationNormalButtonStyle
    {
        get => (Style)GetValue(DurationNormalButtonStyleProperty);
        set => SetValue(DurationNormalButtonStyleProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }
    #endregion dependency properties

    #region public event handlers
    /// <summary>
    /// Runs whenever SelectedDate changes, from the calendar or a duration button; it syncs button
    /// styles, reapplies the watermark and closes the drop-down.
    /// </summary>
    private void DateOrDurationPicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshSelectedDuration();
        SetDefaultWaterMarkIfNeeded();
        _popup.IsOpen = false;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _button = Template.FindName("PART_Button", this) as Button;
        _popup = Template.FindName("PART_Popup", this) as Popup;
        // The popup's child must be a Calendar here, or the cast throws; Initialize later moves it
        // into the popup panel.
        _calendar = (Calendar)_popup.Child;
    }
    #endregion public event handlers

    #region private event handlers
    private void DateOrDurationPicker_Loaded(object sender, RoutedEventArgs e)
    {
        // Detached so setup runs once even if the control is unloaded and loaded again.
        Loaded -= DateOrDurationPicker_Loaded;
        Initialize();
        // Subscribed only after setup, so the handler never runs before the popup panel is in
        // place.
        SelectedDateChanged += DateOrDurationPicker_SelectedDateChanged;
        RefreshBlackoutDates();
    }
    #endregion private event handlers

    #region private methods
    private void Initialize()
    {
        if (CalendarButtonStyle != null)
        {
            _button.Style = CalendarButtonStyle;
        }

        // Copies the Template setter out of the style; if the style has no such setter, the
        // button's Template becomes null.
        if (CalendarButtonStyle != null)
        {
            _button.Template = CalendarButtonStyle.Setters
                .OfType<Setter>()
                .FirstOrDefault(x => x.Property.Name == nameof(Control.Template))?
                .Value as ControlTemplate;
        }

        // The calendar is moved into the custom panel, which becomes the popup's content and holds
        // the area for duration buttons.
        var panel = new DateOrDurationPickerPopupPanel();
        panel.Content = _calendar;
        _popup.Child = panel;
        // The buttons are built once the panel has loaded, when DurationButtonsPanel is read; the
        // handler removes itself so they are built only once, and later minimum or maximum changes
        // do not rebuild them.
        void OnPanelLoaded(object s, RoutedEventArgs e)
        {
            panel.Loaded -= OnPanelLoaded;
            InitializeDurationButtons(panel.DurationButtonsPanel);
        }
        panel.Loaded += OnPanelLoaded;

        SetDefaultWaterMarkIfNeeded();
    }

    private void SetDefaultWaterMarkIfNeeded()
    {
        var textBox = Template.FindName("PART_TextBox", this) as DatePickerTextBox;

        // Returns quietly if the text box template has no watermark part; the PART_TextBox part
        // itself is expected to exist.
        if (textBox.Template.FindName("PART_Watermark", textBox) is not ContentControl watemark)
            return;

        watemark.Content = Strings.NoEndingDateText;
    }

    private void InitializeDurationButtons(Panel buttonsPanel)
    {
        // A fresh map and an emptied panel drop any earlier buttons before rebuilding.
        _durationButtons = new Dictionary<Button, Duration>();
        buttonsPanel.Children.Clear();
        foreach (var duration in DefaultDurations)
        {
            // Only durations whose resulting date falls between the minimum and maximum get a
            // button.
            if (!IsDurationAfterMinimumDate(duration.Value) || !IsDurationBeforeMaximumDate(duration.Value))
                continue;

            CreateDurationButton(duration);
        }

        void CreateDurationButton(ListChoice<Duration> duration)
        {
            var button = new Button();
            button.Click += DurationButton_Click;
            button.Content = duration.Text;
            // IsDefault lets the Enter key activate the button that matches the current selection.
            button.IsDefault = IsDurationSelected(duration.Value);
            button.Style = IsDurationSelected(duration.Value) ? DurationSelectedButtonStyle : DurationNormalButtonStyle;
            buttonsPanel.Children.Add(button);
            _durationButtons.Add(button, duration.Value);
        }

        bool IsDurationBeforeMaximumDate(Duration duration)
        {
            if (!MaximumDate.HasValue)
                return true;

            var dateFromDuration = _today.Date + duration;
            // Whenever a maximum is set, the no-end option is hidden. Example: created on day 1
            // with MaximumDate on day 20, one week gives day 8 and passes.
            return dateFromDuration <= MaximumDate && duration != default;
        }

        bool IsDurationAfterMinimumDate(Duration duration)
        {
            if (!MinimumDate.HasValue)
                return true;

            // A minimum never hides the no-end option.
            if (duration == default)
                return true;

            var dateFromDuration = _today.Date + duration;
            return MinimumDate.HasValue && dateFromDuration >= MinimumDate;
        }
    }

    private void DurationButton_Click(object sender, RoutedEventArgs e)
    {
        if (e.Source is not Button button)
            return;

        var duration = _durationButtons[button];
        // Setting SelectedDate raises SelectedDateChanged, whose handler restyles the buttons.
        SelectedDate = duration != default ? _today + duration : null;
        _popup.IsOpen = false;
    }

    private bool IsDurationSelected(Duration duration)
    {
        // An empty selection counts as the no-end option being chosen.
        if (duration == default && SelectedDate == null)
            return true;

        var dateFromDuration = _today + duration;
        return SelectedDate != null && dateFromDuration == SelectedDate;
    }

    private void RefreshSelectedDuration()
    {
        // Only the styles change here; IsDefault keeps the value set when each button was created.
        foreach (var keyValue in _durationButtons)
        {
            keyValue.Key.Style = IsDurationSelected(keyValue.Value) ? DurationSelectedButtonStyle : DurationNormalButtonStyle;
        }

        bool IsDurationSelected(Duration duration)
        {
            if (duration == default && SelectedDate == null)
                return true;

            var dateFromDuration = _today + duration;
            return SelectedDate != null && dateFromDuration == SelectedDate;
        }
    }
    #endregion private methods
}
