/*
 * Combinable flags selecting configuration sections; All, being ~0, sets every bit.
 */
using System;

namespace ZenvoTro.Core.Business
{
    [Flags]
    public enum ConfigurationSections
    {
        Share = 1 << 0,
        Versioning = 1 << 2,
        ShareMailClient = 1 << 3,
        HasWatermark = 1 << 4,
        Trash = 1 << 5,
        All = ~0
    }
}
