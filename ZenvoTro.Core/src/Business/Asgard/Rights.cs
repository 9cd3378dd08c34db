/*
 * Flag set of rights; All is ~0, so it sets every bit, including unnamed ones.
 */
using System;

namespace ZenvoTro.Core.Business.Asgard
{
    [Flags]
    public enum Rights
    {
        None = 0,
        Edit = 0x01,
        Delete = 0x02,
        All = ~0,
    }

}
