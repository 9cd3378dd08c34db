/*
 * Request for a mail share. Unlike the link variants, the caller picks the SharingType, while the
 * mode is always SharingMode.Mail.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareByMailCreationInfo : ShareCreationInfo
    {
        public ShareByMailCreationInfo(IList<string> itemIds, SharingType shareType, IList<ShareRecipient> recipients, ShareByMailOptions options, string message, string subject) : base(itemIds, shareType, SharingMode.Mail)
        {
            Recipients = recipients;
            Options = options;
            Message = message;
            Subject = subject;
        }

        /// <summary>
        /// Recipients, options, message and subject are stored as given, with no null checks.
        /// </summary>
        public IList<ShareRecipient> Recipients { get; }
        public ShareByMailOptions Options { get; }
        public string Message { get; }
        public string Subject { get; }
    }
}
