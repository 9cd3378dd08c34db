using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// Holds the result of a PageResult type response.
    /// </summary>
    /// <typeparam name="TItem">The content of the PageResult.</typeparam>
    public class PageResult<TItem> : IPageResult<TItem>
    {
        /// <summary>
        /// The <see cref="IPageResult"/> this result is based on.
        /// </summary>
        public IPageResult PageResultDTO { get; }

        /// <inheritdoc />
        public IReadOnlyCollection<TItem> Items { get; }

        /// <inheritdoc />
        public bool IsLastPage => PageResultDTO.NextPageUrl == null;

        /// <summary>
        /// The explicit interface members return the same values as the public ones.
        /// </summary>
        IReadOnlyCollection<TItem> IPageResult<TItem>.Items => Items;

        /// <summary>
        /// Both this and IsLastPage read the DTO, where a null URL marks the last page.
        /// </summary>
        string IPageResult.NextPageUrl => PageResultDTO.NextPageUrl;

        /// <summary>
        /// Creates an <see cref="IPageResult{T}">page result</see> object from a DTO and a list of items.
        /// </summary>
        /// <param name="pageResultDTO">The <see cref="IPageResult"/> <abbr title="Data Transfer Object">DTO</abbr> providing server-level informations.</param>
        /// <param name="items">The actual content of the response.</param>
        public PageResult(IPageResult pageResultDTO, IReadOnlyCollection<TItem> items)
        {
            PageResultDTO = pageResultDTO;
            Items = items;
        }

        /// <summary>
        /// Loads a list of items of any type in async.
        /// </summary>
        /// <typeparam name="TPageResult">Any type that implements <see cref="IPageResult{T}"/>.</typeparam>
        /// <param name="getFirstPage">A function that returns the first page of items.</param>
        /// <param name="getNextPage">A function that returns a page of items based on the previous page.</param>
        /// <param name="addItems">A function that adds a batch of items.</param>
        /// <param name="clearItems">A function to clear de list of items.</param>
        public static async Task LazilyLoadPagesAsync<TPageResult>(
            Func<Task<TPageResult>> getFirstPage,
            Func<TPageResult, Task<TPageResult>> getNextPage,
            Func<IReadOnlyCollection<TItem>, Task> addItems,
            Func<Task> clearItems)
            where TPageResult : class, IPageResult<TItem>
        {
            // A null current page means the next request starts from the first page.
            TPageResult currentPage = null;
            // The loop ends only after a page with a null NextPageUrl has been added.
            do
            {
                try
                {
                    currentPage = currentPage == null
                        ? await getFirstPage()
                        : await getNextPage(currentPage);

                    // Exceptions other than ResultNoLongerConsistentException propagate and leave
                    // the items added so far in place.
                    await addItems(currentPage.Items);
                }
                catch (ResultNoLongerConsistentException)
                {
                    // Items already added are cleared and loading starts again from the first
                    // page, each time this is thrown.
                    currentPage = null;
                    await clearItems();
                }
            } 
            while (currentPage == null || currentPage.NextPageUrl != null);
        }
    }
}
