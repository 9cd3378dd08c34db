/*
 * Options returned for a share, with boolean Has flags beside the nullable end date and download
 * limit.
 */
using System;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareResponseOptions
    {
        public bool HasPassword { get; set; }
        public DateTime? SharingEndDate { get; set; }
        public bool HasSharingEndDate { get; set; }
        /// <summary>
        /// Non-nullable, so a value that is never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime EmailSendingDate { get; set; }
        public bool ShowRecipients { get; set; }
        public bool AutoDelete { get; set; }
        public int? MaxDownload { get; set; }
        public bool HasMaxDownload { get; set; }
        public bool Notify { get; set; }
        public NotificationRate OwnerNotificationRate { get; set; }
    }
}
