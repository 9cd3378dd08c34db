/*
 * Request for a multi-link share to listed recipients, with the base fixed to
 * SharingType.MultiLink and SharingMode.Link.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareByMultiLinkCreationInfo : ShareCreationInfo
    {
        public ShareByMultiLinkCreationInfo(IList<string> itemIds, IList<ShareRecipient> recipients, ShareByMultiLinkCreationOptions options) : base(itemIds, SharingType.MultiLink, SharingMode.Link)
        {
            Recipients = recipients;
            Options = options;
        }

        /// <summary>
        /// The property has no setter, but the list it returns can still be changed.
        /// </summary>
        public IList<ShareRecipient> Recipients { get; }
        public ShareByMultiLinkCreationOptions Options { get; }
    }
}
