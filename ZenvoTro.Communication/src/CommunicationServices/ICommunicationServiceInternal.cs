/*
 * Adds paged collection retrieval to the internal service: either one call that returns a
 * CollectionDTO, or GetFirstPageAsync followed by repeated GetNextPageAsync calls.
 */
using ZenvoTro.Communication.DTO;
using ZenvoTro.Core.Communication;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Communication.CommunicationServices
{
    public interface ICommunicationServiceInternal : ICommunicationServiceBaseInternal, ICommunicationService
    {
        Task<CollectionDTO<TItemDTO>> GetPagedCollectionAsync<TItemDTO>(IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = CommunicationService.DefaultCollectionsJsonName, CancellationToken cancellationToken = default)
            where TItemDTO : IDTO;

        Task<PageResultDTO<TItemDTO>> GetFirstPageAsync<TItemDTO>(IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = CommunicationService.DefaultCollectionsJsonName, CancellationToken cancellationToken = default)
            where TItemDTO : IDTO;
        /// <summary>
        /// Takes only the previous page, so any state needed to fetch the next one must travel
        /// inside the PageResultDTO; the first page must come from GetFirstPageAsync.
        /// </summary>
        Task<PageResultDTO<TItemDTO>> GetNextPageAsync<TItemDTO>(PageResultDTO<TItemDTO> previousPage, CancellationToken cancellationToken = default)
            where TItemDTO : IDTO;
    }
}
