/*
 * Describes a share an item belongs to: its type, its id, and whether it is the current user's.
 */
using System;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareMembership
    {
        public SharingType Type { get; set; }
        public string SharingId { get; set; }
        public bool IsMine { get; set; }
    }
}
