/*
 * Bundles account data: the root items, the extranet flag, the feature configuration and the
 * sharing types the account may use.
 */
using System.Collections.Generic;
using ZenvoTro.Core.Business.Sharing;

namespace ZenvoTro.Core.Business
{
    public class PostFilesAccountInfo
    {
        public IReadOnlyList<ItemInfo> RootItems { get; set; }
        public bool IsExtranet { get; set; }
        public ConfigurationInfo Configuration { get; set; }
        public AllowedSharingTypes AllowedSharingTypes { get; set; }
    }
}
