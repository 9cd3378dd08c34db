/*
 * Dialog service that builds each message dialog window from the injected factory and gives it the
 * application icon and a converter that styles buttons. The converter returns the
 * AccentButtonStyle resource for a Button whose IsDefault is true, and DefaultButtonStyle for
 * anything else, including null or non-Button values.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ZenvoTro.CommonUI.Dialogs;

namespace SelbeVia.App.Services
{
    public class MessageDialogService : DialogServiceBase<FluentDialogWindow>
    {
        public class DefaultButtonStyleSelectorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (((value as Button)?.IsDefault) ?? false)
                {
                    return Application.Current.Resources["AccentButtonStyle"];
                }
                return Application.Current.Resources["DefaultButtonStyle"];
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Button styles convert one way only, so a two-way binding through this converter
                // throws.
                throw new NotImplementedException();
            }
        }

        private readonly Func<FluentDialogWindow> _windowFactory;

        public MessageDialogService(Func<FluentDialogWindow> windowFactory)
        {
            _windowFactory = windowFactory;
        }

        protected override FluentDialogWindow CreateWindow()
        {
            var window = _windowFactory();
            window.Icon = (System.Windows.Media.ImageSource)Application.Current.Resources["App_ico"];
            window.ButtonStyleConverter = new DefaultButtonStyleSelectorConverter();
            return window;
        }
    }
}
