/*
 * Holds the options of an existing share as reported back, in the form nested under options in
 * ShareMultiLinkDTO. Optional values come with a separate Has flag.
 */
using System;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class ShareOptionsResponseDTO : IDTO
    {
        /// <example>
        /// {
        ///   "hasPassword": true,
        ///   "sharingEndDate": "2020-01-15T00:00:00+01:00",
        ///   "hasSharingEndDate": true,
        ///   "emailSendingDate": "2020-01-15T09:40:00+01:00",
        ///   "showRecipients": true,
        ///   "autoDelete": false,
        ///   "maxDownload": 1,
        ///   "hasMaxDownload": true,
        ///   "notify": true,
        ///   "ownerNotificationRate": "DAY"
        /// }
        /// </example>

        [JsonProperty("hasPassword")]
        public bool HasPassword { get; set; }

        /// <summary>
        /// Nullable, so a missing or null date stays null; HasSharingEndDate is read as its own
        /// field and not derived from this one.
        /// </summary>
        [JsonProperty("sharingEndDate")]
        public DateTime? SharingEndDate { get; set; }

        [JsonProperty("hasSharingEndDate")]
        public bool HasSharingEndDate { get; set; }

        /// <summary>
        /// Not nullable, so a missing property leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("emailSendingDate")]
        public DateTime EmailSendingDate { get; set; }

        [JsonProperty("showRecipients")]
        public bool ShowRecipients { get; set; }

        [JsonProperty("autoDelete")]
        public bool AutoDelete { get; set; }

        /// <summary>
        /// Nullable like SharingEndDate and paired with the separate HasMaxDownload flag.
        /// </summary>
        [JsonProperty("maxDownload")]
        public int? MaxDownload { get; set; }

        [JsonProperty("hasMaxDownload")]
        public bool HasMaxDownload { get; set; }

        [JsonProperty("notify")]
        public bool Notify { get; set; }

        [JsonProperty("ownerNotificationRate")]
        public NotificationRateDTO OwnerNotificationRate { get; set; }
    }
}
