/*
 * Deserializes share option settings. Most options come as a pair: a Display visibility value and
 * a Default value, for example for password access, auto delete, max download and duration.
 * Display properties use StringEnumConverter, so they are read and written as enum names instead
 * of numbers. Duration properties use StringDurationConverter to turn the JSON string into a
 * Duration.
 */
using ZenvoTro.Core;
using ZenvoTro.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenvoTro.Communication.DTO
{
    internal class ShareOptionsDTO : IDTO
    {
        /// <summary>
        /// Workspace options
        /// </summary>

        [JsonProperty("passwordAccessDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO PasswordAccessDisplay { get; set; }

        [JsonProperty("customizeEmailDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO CustomizeEmailDisplay { get; set; }

        [JsonProperty("autoDeleteDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO AutoDeleteDisplay { get; set; }

        [JsonProperty("maxDownloadDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO MaxDownloadDisplay { get; set; }

        [JsonProperty("durationDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO DurationDisplay { get; set; }

        [JsonProperty("alertViewDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO AlertViewDisplay { get; set; }

        /// <summary>
        /// Held as a plain string, unlike the other defaults, which are bools, an int or a
        /// Duration.
        /// </summary>
        [JsonProperty("mimeTypeDefault")]
        public string MimeTypeDefault { get; set; }

        [JsonProperty("alertDownloadDefault")]
        public bool AlertDownloadDefault { get; set; }

        [JsonProperty("customizeEmailDefault")]
        public bool CustomizeEmailDefault { get; set; }

        /// <summary>
        /// Properties are matched to JSON only by their JsonProperty names, so their order here
        /// does not have to follow the option pairs.
        /// </summary>
        [JsonProperty("emailCopyDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO EmailCopyDisplay { get; set; }

        [JsonProperty("passwordAccessDefault")]
        public bool PasswordAccessDefault { get; set; }

        /// <summary>
        /// A plain int, not nullable, so a missing property leaves 0 rather than marking the
        /// default as absent.
        /// </summary>
        [JsonProperty("maxDownloadDefault")]
        public int MaxDownloadDefault { get; set; }

        [JsonProperty("durationDefault")]
        [JsonConverter(typeof(StringDurationConverter))]
        public Duration DurationDefault { get; set; }

        [JsonProperty("alertViewDefault")]
        public bool AlertViewDefault { get; set; }

        [JsonProperty("maxDurationDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO MaxDurationDisplay { get; set; }

        [JsonProperty("autoDeleteDefault")]
        public bool AutoDeleteDefault { get; set; }

        [JsonProperty("alertDownloadDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO AlertDownloadDisplay { get; set; }

        [JsonProperty("mimeTypeDisplay")]
        [JsonConverter(typeof(StringEnumConverter))]
        public OptionVisibilityDTO MimeTypeDisplay { get; set; }

        /// <summary>
        /// Read through the same string converter as DurationDefault; it has its own enable flag,
        /// MaxDurationEnable, and its own visibility value, MaxDurationDisplay.
        /// </summary>
        [JsonProperty("maxDuration")]
        [JsonConverter(typeof(StringDurationConverter))]
        public Duration MaxDuration { get; set; }

        [JsonProperty("emailCopyDefault")]
        public bool EmailCopyDefault { get; set; }

        [JsonProperty("maxDurationEnable")]
        public bool MaxDurationEnable { get; set; }
    }
}
