/*
 * Mail-share settings, with separate owner and recipient notification rates and an
 * EmailSendingDate.
 */
using System;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareByMailOptions
    {
        public string Password { get; set; }

        public DateTime? SharingEndDate { get; set; }

        public NotificationRate OwnerNotificationRate { get; set; }

        public NotificationRate RecipientsNotificationRate { get; set; }

        public DateTime? EmailSendingDate { get; set; }

        public bool ShowRecipients { get; set; }

        /// <summary>
        /// Unlike in ShareByLinkCreationOptions, AutoDelete and HasWatermark are plain booleans
        /// here, so they default to false rather than staying unset.
        /// </summary>
        public bool AutoDelete { get; set; }

        public bool IsReadOnly { get; set; }

        public int? MaxDownload { get; set; }

        public bool HasWatermark { get; set; }

        public bool ItemsVisibleBetweenContacts { get; set; }
    }
}
