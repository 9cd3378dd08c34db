/*
 * Optional link-share settings. Each nullable member stays null when the caller leaves it unset;
 * OwnerNotificationRate is not nullable.
 */
using System;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareByLinkCreationOptions
    {
        public string Password { get; set; }

        public DateTime? SharingEndDate { get; set; }

        public bool? AutoDelete { get; set; }

        public NotificationRate OwnerNotificationRate { get; set; }

        public int? MaxDownload { get; set; }

        public bool? HasWatermark { get; set; }
    }
}
