using System.Collections.Generic;
using ZenvoTro.Localization;

namespace ZenvoTro.Util
{
    /// <summary>
    /// Writes a <see cref="Duration"/> for the user ("1 week", "3 months", "1 year 2 days").
    /// </summary>
    public class DurationFormatter
    {
        /// <summary>
        /// Writes the duration.
        /// </summary>
        /// <param name="duration">The duration written.</param>
        /// <param name="noDurationAsNoEnd">True to write the default duration (no duration) as the "no end date" text; otherwise it gives an empty text.</param>
        public string Format(Duration duration, bool noDurationAsNoEnd)
        {
            if (duration == default)
            {
                return noDurationAsNoEnd ? Strings.NoEndingDateText : string.Empty;
            }

            var parts = new List<string>();
            Add(parts, duration.Years, "year");
            Add(parts, duration.Months, "month");
            // Whole weeks are written as weeks: 14 days gives "2 weeks", 10 days gives "10 days";
            // 0 days yields 0 weeks, which Add drops.
            if (duration.Days % 7 == 0)
            {
                Add(parts, duration.Days / 7, "week");
            }
            else
            {
                Add(parts, duration.Days, "day");
            }
            // Whole hours of the time part, so a TimeSpan of 1 day 2 hours gives "26 hours";
            // minutes and seconds are the parts left over.
            Add(parts, (int)duration.Time.TotalHours, "hour");
            Add(parts, duration.Time.Minutes, "minute");
            Add(parts, duration.Time.Seconds, "second");
            return string.Join(" ", parts);
        }

        private static void Add(List<string> parts, int count, string unit)
        {
            if (count != 0)
            {
                parts.Add(count == 1 ? $"{count} {unit}" : $"{count} {unit}s");
            }
        }
    }
}
