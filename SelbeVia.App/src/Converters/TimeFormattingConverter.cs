/*
 * Turns a duration, given as a TimeSpan or a number of seconds, into localized text placed into a
 * format string passed as the binding parameter. Bracketed keys in that parameter are replaced by
 * resource strings before formatting. Conversion back is not supported and yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Text.RegularExpressions;
using SelbeVia.Localization;

namespace SelbeVia.App.Converters
{
	/// <summary>
	/// 	used to format time
	/// </summary>
	[ValueConversion(typeof(Int32), typeof(String))]
	public class TimeFormattingConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string format = parameter as string ?? "{0}";
			
			// For a parameter "[Remaining]: {0}", the text "Remaining" is looked up as a key in
			// Strings and replaces "[Remaining]", then {0} receives the time text.
			Regex exp = new Regex(@"\[([^\]]+)\]");
			Match m = exp.Match(format);
			
			if ( m.Success)
			{
				format = exp.Replace( format, match => Strings.ResourceManager.GetString( match.Groups[1].Value ));
			}
			
			TimeSpan time;

			if ( value is TimeSpan )
			{
				time = (TimeSpan)value;
			}
			else 
				time = TimeSpan.FromSeconds(System.Convert.ToDouble(value));
			
			string timeText = GetTimeSpanFormatedText(time);

			return String.Format(culture, format, timeText);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}

		private static string GetTimeSpanFormatedText(TimeSpan time)
		{
			string day = Strings.TimeFormat_Day;
			string hour = Strings.TimeFormat_Hour;
			string minute = Strings.TimeFormat_Minute;
			string second = Strings.TimeFormat_Second;
			bool isNegative = false;

			// The sign is recorded first because Duration() drops it, so -90 seconds is formatted
			// as 1 minute 30 seconds with "-" prefixed at the end.
			if (time.TotalSeconds < 0)
				isNegative = true;

			time = time.Duration();
			
			string formatedText;
			
			// The largest nonzero unit picks the layout, and every smaller unit is shown even when
			// zero. For example, 3725 seconds gives "1 hour 2 minute 5 second", with the unit
			// words taken from Strings.
			if (time.Days > 0)
				formatedText = String.Format("{0} " + day + " {1} " + hour + " {2} " + minute + " {3} " + second, time.Days, time.Hours, time.Minutes, time.Seconds);
			else if (time.Hours > 0)
				formatedText = String.Format("{0} " + hour + " {1} " + minute + " {2} " + second, time.Hours, time.Minutes, time.Seconds);
			else if (time.Minutes > 0)
				formatedText = String.Format("{0} " + minute + " {1} " + second, time.Minutes, time.Seconds);
			else
				formatedText = String.Format("{0} " + second, time.Seconds);
			
			if ( isNegative )
				formatedText = "-" + formatedText;
			return formatedText;
		}
	}
}
