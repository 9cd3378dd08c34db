/*
 * Share link results: a common base with id, options and items, then one variant holding a single
 * link and another holding a list of recipient links.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Sharing
{
    public abstract class ShareLinkInfoBase
    {
        public string Id { get; set; }
        public ShareResponseOptions Options { get; set; }
        public IReadOnlyList<ItemInfo> Items { get; set; }
    }

    public class ShareLinkInfo : ShareLinkInfoBase
    {
        public string Link { get; set; }
    }

    public class ShareMultiLinkInfo : ShareLinkInfoBase
    {
        public IReadOnlyList<RecipientLink> Links { get; set; }
    }
}
