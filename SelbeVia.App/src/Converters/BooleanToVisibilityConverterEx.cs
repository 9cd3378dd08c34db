/*
 * Turns a boolean binding value into a WPF Visibility, with an optional inversion, and converts it
 * back. The converter parameter names the Visibility to use for false, and Collapsed is the
 * default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SelbeVia.App.Converters
{
    public class BooleanToVisibilityConverterEx : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = System.Convert.ToBoolean(value);
            if (Invert)
            {
                data = !data;
            }

            var false_visibility = Visibility.Collapsed;
            if (parameter is string)
            {
                // When the parse fails, the out value is left at the enum default, Visible, so it
                // is reset here. A parameter of "Hidden" yields Hidden, and "Bogus" yields
                // Collapsed.
                if (!Enum.TryParse<Visibility>((string)parameter, out false_visibility))
                {
                    false_visibility = Visibility.Collapsed;
                }
            }
            return data ? Visibility.Visible : false_visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Visibility)value == Visibility.Visible) != Invert;
        }
    }
}
