using System;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Properties of an item on which a search applies
    /// </summary>
    [Flags]
    public enum SearchProperties
    {
        /// <summary>
        /// No member is 0, so default(SearchProperties) matches no named value.
        /// </summary>
        Name = 1,
        Content = 2,
        All = 0xFFFFFF
    }
}
