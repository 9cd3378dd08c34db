using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenvoTro.Util
{
    /// <summary>
    /// A calendar duration (years, months, days and time), as written in ISO 8601 ("P1W", "P3M", "P1DT12H").
    /// The default value stands for no duration.
    /// </summary>
    public readonly record struct Duration(int Years, int Months, int Days, TimeSpan Time)
    {
        private static readonly Regex _format = new Regex(
            @"^P(?:(\d+)Y)?(?:(\d+)M)?(?:(\d+)W)?(?:(\d+)D)?(?:T(?:(\d+)H)?(?:(\d+)M)?(?:(\d+)S)?)?$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Parses an ISO 8601 duration.
        /// </summary>
        /// <exception cref="FormatException">The text is not an ISO 8601 duration.</exception>
        public static Duration Parse(string iso8601)
        {
            string text = iso8601?.Trim();
            var match = text == null ? Match.Empty : _format.Match(text);
            // The pattern lets every part be absent, so "P" and texts ending in "T", such as "PT"
            // or "P1DT", match and are rejected here.
            if (!match.Success || text == "P" || text.EndsWith("T"))
            {
                throw new FormatException($"'{iso8601}' is not an ISO 8601 duration.");
            }

            // int.Parse throws OverflowException for a number beyond Int32, such as
            // "P99999999999D".
            int Part(int group) => match.Groups[group].Success ? int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture) : 0;

            // Weeks fold into days ("P2W3D" gives 17 days); TimeSpan carries over, so "PT90M" is
            // 1:30:00.
            return new Duration(Part(1), Part(2), Part(3) * 7 + Part(4), new TimeSpan(Part(5), Part(6), Part(7)));
        }

        public static DateTime operator +(DateTime date, Duration duration)
        {
            return date.AddYears(duration.Years).AddMonths(duration.Months).AddDays(duration.Days).Add(duration.Time);
        }
    }
}
