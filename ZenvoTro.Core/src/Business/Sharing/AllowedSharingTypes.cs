/*
 * Sharing types an account may use; All is ~0, so every bit is set.
 */
using System;

namespace ZenvoTro.Core.Business.Sharing
{
    [Flags]
    public enum AllowedSharingTypes
    {
        None = 0,
        Mail = 0x01,
        Link = 0x02,
        Collaborative = 0x04,
        All = ~0
    }
}
