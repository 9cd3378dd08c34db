/*
 * Sends user, group and customized-resource requests through an internal communication service and
 * maps the replies into business types. Each method builds a request object and hands it to
 * _communicationService together with ParseError as the error translator. It then converts the
 * returned DTOs with an AutoMapper instance that the constructor configures. User paging works in
 * pairs: GetUsersFirstPageAsync yields a PageResult, and GetUsersNextPageAsync turns that result
 * back into a DTO page so the internal service can continue from it. InitializeDefaultContext
 * registers base paths on the shared IApiContextResolver for the AsgardHome and AuthApi context
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.DTO.Asgard;
using ZenvoTro.Communication.Requests.Asgard;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using NString;


namespace ZenvoTro.Communication.CommunicationServices
{
    public class AsgardCommunicationService : IAsgardCommunicationService, IBusinessCommunicationService
    {
        /// <summary>
        /// Performs all sending, paging and downloading; this class only builds requests and maps
        /// the results.
        /// </summary>
        private readonly ICommunicationServiceInternal _communicationService;
        private readonly IApiContextResolver _apiContextResolver;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;


        public const string ContextName = "AsgardHome";
        /// <summary>
        /// Base path paired with ContextName when InitializeDefaultContext registers it on the
        /// resolver.
        /// </summary>
        private static readonly string DefaultContextValue = "/portal/api/";

        public AsgardCommunicationService(ICommunicationServiceInternal communicationService, IApiContextResolver apiContextResolver, ILoggerFactory loggerFactory)
        {
            _communicationService = communicationService;
            _apiContextResolver = apiContextResolver;
            _logger = loggerFactory.CreateLogger<AsgardCommunicationService>();

            // With CreateMissingTypeMaps set, AutoMapper creates a map the first time a DTO and
            // business type pair is mapped, so no profile lists them. A new DTO field only carries
            // over when the target type has a member with a matching name.
            MapperConfiguration config = new MapperConfiguration(cfg => cfg.CreateMissingTypeMaps = true);
            _mapper = config.CreateMapper();
        }

        public void InitializeDefaultContext()
        {
            // Registers two contexts only; the PublicAuth pair in AsgardExtraApiContexts is not
            // set here.
            _apiContextResolver.SetApiContext(ContextName, DefaultContextValue);
            _apiContextResolver.SetApiContext(AsgardExtraApiContexts.AuthApiContextName, AsgardExtraApiContexts.AuthApiContextValue);
        }
        
        /// <summary>
        /// Ignores the status code and wraps the raw response body with the original exception in a
        /// CommunicationException; every request in this class passes this method as its error
        /// handler.
        /// </summary>
        private Exception ParseError(string responseErrorBody, HttpStatusCode httpStatusCode, Exception originalException)
        {
            return new CommunicationException(responseErrorBody, originalException);
        }

        /// <summary>
        /// Maps each supported resource to a URL template whose {Workspace} placeholder is filled
        /// per call; LogoFlex is the only entry, so any other value makes
        /// DownloadCustomizedResourceAsync throw.
        /// </summary>
        private static readonly Dictionary<LokiCustomizedResource, string> _customResourcesUrls = new Dictionary<LokiCustomizedResource, string>
        {
            [LokiCustomizedResource.LogoFlex] = "/themes/{Workspace}/logo-flex.png",
        };

        public async Task<DetailedUser> GetCurrentUserAsync(CancellationToken cancellationToken)
        {
            DetailedUserDTO dto = await _communicationService.SendAsync(new GetCurrentUserRequest(), ParseError, cancellationToken: cancellationToken);
            return MappingWithMapperInstanceExtensions.Map<DetailedUserDTO>(_mapper, dto).To<DetailedUser>();
        }

        public async Task<IReadOnlyList<BasicUser>> SearchUsersAsync(string searchValue, CancellationToken cancellationToken)
        {
            // Passes content as the collection name for the paged reply, and the search value goes
            // into the request unchanged.
            CollectionDTO<BasicUserDTO> dto = await _communicationService.GetPagedCollectionAsync(new SearchUsersRequest { SearchValue = searchValue }, ParseError,
                                                                                                                      collectionName: "content",
                                                                                                                      cancellationToken: cancellationToken);
            return _mapper.MapAll<BasicUserDTO>(dto).To<BasicUser>();
        }

        public async Task<PageResult<BasicUser>> GetUsersFirstPageAsync(string searchValue, CancellationToken cancellationToken)
        {
            // Same search request as SearchUsersAsync, but the result is a PageResult that
            // GetUsersNextPageAsync accepts as its previous page.
            PageResultDTO<BasicUserDTO> results = await _communicationService.GetFirstPageAsync(new SearchUsersRequest { SearchValue = searchValue }, ParseError, "content", cancellationToken);
            return results.MapToPageResult<BasicUser>(_mapper);
        }

        public async Task<PageResult<BasicUser>> GetUsersNextPageAsync(PageResult<BasicUser> previousPage, CancellationToken cancellationToken)
        {
            // Rebuilds the DTO page from the business page, since the internal service continues
            // from DTO pages; unlike the other calls, no ParseError is passed for this request.
            PageResultDTO<BasicUserDTO> previousPageDTO = PageResultDTO<BasicUserDTO>.GetFromPageResult(previousPage);
            PageResultDTO<BasicUserDTO> results = await _communicationService.GetNextPageAsync(previousPageDTO, cancellationToken);
            return results.MapToPageResult<BasicUser>(_mapper);
        }

        public async Task<DetailedUser> GetDetailedUserAsync(string userId, CancellationToken cancellationToken)
        {
            DetailedUserDTO dto = await _communicationService.SendAsync(new GetDetailedUserRequest { UserId = userId }, ParseError, cancellationToken: cancellationToken);
            return MappingWithMapperInstanceExtensions.Map<DetailedUserDTO>(_mapper, dto).To<DetailedUser>();
        }

        public async Task<IReadOnlyList<BasicUser>> GetUsersFromGroupAsync(string groupId, CancellationToken cancellationToken = default)
        {
            CollectionDTO<BasicUserDTO> dto = await _communicationService.GetPagedCollectionAsync(new GetGroupUsersRequest { GroupId = groupId }, ParseError,
                                                                                                                      collectionName: "content",
                                                                                                                      cancellationToken: cancellationToken);
            return _mapper.MapAll<BasicUserDTO>(dto).To<BasicUser>();
        }

        public async Task<IReadOnlyList<UserGroup>> GetUserGroupsAsync(CancellationToken cancellationToken = default)
        {
            CollectionDTO<UserGroupDTO> dto = await _communicationService.GetPagedCollectionAsync(new GetUserGroupsRequest(), ParseError,
                                                                                                                      collectionName: "content",
                                                                                                                      cancellationToken: cancellationToken);
            return _mapper.MapAll<UserGroupDTO>(dto).To<UserGroup>();
        }

        public async Task DownloadCustomizedResourceAsync(string workspace, LokiCustomizedResource customizedResource, Stream outputStream, CancellationToken cancellationToken = default)
        {
            // Checked before any request is built, so an unmapped resource fails without sending
            // anything.
            if (!_customResourcesUrls.ContainsKey(customizedResource))
            {
                throw new NotSupportedException($"The requested resource '{customizedResource}' is not present in the customized resources url mapping.");
            }

            string urlTemplate = _customResourcesUrls[customizedResource];
            // Example: workspace "acme" turns the LogoFlex template into
            // "/themes/acme/logo-flex.png".
            string resourceUrl = StringTemplate.Format(urlTemplate, new {Workspace = workspace});
            
            // The request is given as a factory for the service to call, and the using disposes
            // the response when the method ends, after any download has finished.
            using var response = await _communicationService.GetDownloadResponseMessageAsync(() => _communicationService.CreateHttpRequest(HttpMethod.Get, resourceUrl), ParseError, cancellationToken: cancellationToken);

            // For any other status the method returns without writing to outputStream and without
            // throwing.
            if (response.Status == DownloadResponseStatus.ReadyToDownload)
            {
                await _communicationService.DownloadAsync(response.HttpResponseMessage, outputStream, cancellationToken: cancellationToken);
            }
        }
    }
}
