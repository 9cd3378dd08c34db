/*
 * Common base for share requests. Derived types fix the sharing type and mode through the
 * protected constructor, then add their own options.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Sharing
{
    public abstract class ShareCreationInfo
    {
        protected ShareCreationInfo(IList<string> itemIds, SharingType shareType, SharingMode shareMode)
        {
            ItemIds = itemIds;
            ShareType = shareType;
            ShareMode = shareMode;
        }

        /// <summary>
        /// ItemIds can be reassigned, while ShareType and ShareMode are fixed after construction.
        /// </summary>
        public IList<string> ItemIds { get; set; }
        public SharingType ShareType { get; }
        public SharingMode ShareMode { get; }
    }
}
