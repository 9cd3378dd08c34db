/*
 * Request for a link share. The base is fixed to SharingType.Classic and SharingMode.Link, so
 * callers supply only the items and options.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareByLinkCreationInfo : ShareCreationInfo
    {
        public ShareByLinkCreationInfo(IList<string> itemIds, ShareByLinkCreationOptions options) : base(itemIds, SharingType.Classic, SharingMode.Link)
        {
            Options = options;
        }

        public ShareByLinkCreationOptions Options { get; } 
    }
}
