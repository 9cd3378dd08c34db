using System.Collections.Generic;
using AutoMapper;
using ZenvoTro.Communication.CommunicationServices;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// One page of a collection, with what is needed to request the next one.
    /// </summary>
    public class PageResultDTO<TItemDTO> : IPageResult<TItemDTO>
        where TItemDTO : IDTO
    {
        /// <summary>
        /// All values are fixed at construction. The page keeps the initial request, ETag and next
        /// page URL alongside the items.
        /// </summary>
        public PageResultDTO(IRequest<CollectionDTO<TItemDTO>> initialRequest, ParseError parseError, string collectionName, IReadOnlyCollection<TItemDTO> items, string eTag, string nextPageUrl)
        {
            InitialRequest = initialRequest;
            ParseError = parseError;
            CollectionName = collectionName;
            Items = items;
            ETag = eTag;
            NextPageUrl = nextPageUrl;
        }

        public IRequest<CollectionDTO<TItemDTO>> InitialRequest { get; }

        public ParseError ParseError { get; }

        public string CollectionName { get; }

        public IReadOnlyCollection<TItemDTO> Items { get; }

        public string ETag { get; }

        public string NextPageUrl { get; }

        /// <summary>
        /// Maps the items of this page, keeping this page as the source of the next one.
        /// </summary>
        public PageResult<TItem> MapToPageResult<TItem>(IMapper mapper)
        {
            // Only Items are mapped. Passing this page along lets GetFromPageResult recover it
            // from the mapped page.
            return new PageResult<TItem>(this, mapper.Map<List<TItem>>(Items));
        }

        /// <summary>
        /// Gets the page a mapped page was made from.
        /// </summary>
        public static PageResultDTO<TItemDTO> GetFromPageResult<TItem>(PageResult<TItem> page)
        {
            // The cast throws if the page came from a page of another item DTO type; a null source
            // gives null.
            return (PageResultDTO<TItemDTO>)page.PageResultDTO;
        }
    }
}
