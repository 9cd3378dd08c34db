/*
 * Recipient types forming a chain: id and email, then a recipient type, then share permissions on
 * top.
 */
using System;

namespace ZenvoTro.Core.Business.Sharing
{
    public class SimpleShareRecipient
    {
        public string Id { get; set; }
        public string Email { get; set; }
    }

    public class ShareRecipient : SimpleShareRecipient
    {
        public ShareRecipientType Type { get; set; }
    }

    public class ShareRecipientWithPermissions : ShareRecipient
    {
        public SharePermissions Permissions { get; set; }
    }
}
