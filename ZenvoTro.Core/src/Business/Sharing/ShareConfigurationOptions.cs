/*
 * Holds share settings: the visibility of each option, default values and an optional maximum
 * duration. The constructor makes all five options visible and sets the defaults, and any later
 * assignment replaces them.
 */
using ZenvoTro.Util;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareConfigurationOptions
    {
        public ShareConfigurationOptions()
        {
            PasswordAccessDisplay = OptionVisibility.Visible;
            CustomizeEmailDisplay = OptionVisibility.Visible;
            AutoDeleteDisplay = OptionVisibility.Visible;
            MaxDownloadDisplay = OptionVisibility.Visible;
            DurationDisplay = OptionVisibility.Visible;

            PasswordAccessDefault = false;
            // Without a later assignment, the default download limit is 5.
            MaxDownloadDefault = 5;
            // The string is an ISO 8601 duration, where "P1W" means one week.
            DurationDefault = Duration.Parse("P1W");
            AutoDeleteDefault = false;

            MaxDurationEnable = false;
        }

        public OptionVisibility PasswordAccessDisplay { get; set; }
        public OptionVisibility CustomizeEmailDisplay { get; set; }
        public OptionVisibility AutoDeleteDisplay { get; set; }
        public OptionVisibility MaxDownloadDisplay { get; set; }
        public OptionVisibility DurationDisplay { get; set; }

        public bool PasswordAccessDefault { get; set; }
        public int MaxDownloadDefault { get; set; }
        public Duration DurationDefault { get; set; }
        public bool AutoDeleteDefault { get; set; }

        /// <summary>
        /// The constructor does not set MaxDuration, so it keeps its type's default value, and
        /// MaxDurationEnable starts false.
        /// </summary>
        public Duration MaxDuration { get; set; }
        public bool MaxDurationEnable { get; set; }
    }
}
