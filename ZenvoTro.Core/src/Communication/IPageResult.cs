/*
 * Paged results: a next-page URL plus a covariant read-only item collection, so IPageResult of a
 * derived type is usable as one of its base.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Communication
{
    public interface IPageResult
    {
        string NextPageUrl { get; }
    }

    public interface IPageResult<out TItem> : IPageResult
    {
        IReadOnlyCollection<TItem> Items { get; }
    }
}
