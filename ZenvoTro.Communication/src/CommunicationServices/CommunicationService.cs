/*
 * Sends the client's REST calls to the configured server and turns JSON responses into DTOs and
 * domain objects, on top of the shared HTTP pipeline of CommunicationServiceBase. Paged
 * collections are fetched page by page: each page's ETag and "next" Link header go into a
 * PageResultDTO, which drives the next request, and GetPagedCollectionAsync joins all pages into
 * one list. Credentials are shared state: the container held in _credentialsContainer is attached
 * to each created request, where the authentication handler added by GetAdditionalHandlers can
 * read it. LoginAsync clears that state first and stores the new container only after the
 * current-user call succeeds; LogoutAsync clears it again. CheckConnectionSettingsAsync checks a
 * server URL, workspace and proxy on a throwaway client, apart from the main one.
 */
using System;
using System.Collections.Generic;
using ZenvoTro.Core.Business.Asgard;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.DTO.Asgard;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Communication.Requests.Asgard;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Util;
using ZenvoTro.Util;
using ZenvoTro.Util.Text;
using ZenvoTro.Util.Threading;
using ZenvoTro.Util.Unity;
using Newtonsoft.Json.Linq;
using NString;
using AutoMapper;

namespace ZenvoTro.Communication.CommunicationServices
{
    public class CommunicationService : CommunicationServiceBase, ICommunicationServiceInternal
    {
        /// <summary>
        /// JSON property that holds the item array in a paged response, as in {"$collection":
        /// [...]}; callers can name another property per call.
        /// </summary>
        public const string DefaultCollectionsJsonName = "$collection";

        /// <summary>
        /// Must equal the key the authentication handler reads, or requests would reach it without
        /// credentials.
        /// </summary>
        private const string CredentialsContainerPropertyName = AuthenticationHandler.CredentialsContainerPropertyKey;

        private readonly IPostFilesRelativeUrlFixer _postFilesRelativeUrlFixer;
        private readonly IAppInfoProvider _appInfoProvider;
        private readonly IReadOnlyServerSettingsProvider _serverSettingsProvider;
        private readonly IApiContextResolver _apiContextResolver;
        private readonly IProxyInitializationService _proxyInitializationService;
        private readonly IHttpHandlerFactory _handlerFactory;
        private readonly IMapper _mapper;
        /// <summary>
        /// Null until a login succeeds and again after logout or at the start of the next login.
        /// </summary>
        private OAuthCredentialsContainer _credentialsContainer;

        public CommunicationService(IDeviceInfoProvider deviceInfoProvider, IAppInfoProvider appInfoProvider, IReadOnlyServerSettingsProvider serverSettingsProvider, ITimeService timeService, IHttpHandlerFactory handlerFactory, IApiContextResolver apiContextResolver, IRequestHelper httpRequestMessageFactory, ISleeper sleeper, IProxyInitializationService proxyInitializationService, IPostFilesRelativeUrlFixer postFilesRelativeUrlFixer, ILoggerFactory loggerFactory, INetworkAppSettingsChangeNotifier networkSettingsChangeNotifier, ILanguageService languageService, OptionalDependency<RequestLoggingHandler> optionalRequestLoggingHandler)
            : base(deviceInfoProvider, appInfoProvider, serverSettingsProvider, timeService, handlerFactory, httpRequestMessageFactory, sleeper, proxyInitializationService, loggerFactory, networkSettingsChangeNotifier, languageService, optionalRequestLoggingHandler)
        {
            _postFilesRelativeUrlFixer = postFilesRelativeUrlFixer;
            _appInfoProvider = appInfoProvider;
            _serverSettingsProvider = serverSettingsProvider;
            _handlerFactory = handlerFactory;
            _apiContextResolver = apiContextResolver;
            _proxyInitializationService = proxyInitializationService;
            // Built once per service; the configurator also runs the post-files URL fixer during
            // mapping, as LoginAsync's mapping needs.
            var config = new MapperConfiguration(cfg =>
            {
                // Do NOT remove this line. It is necessary to interpret correctly response, as they have a wrong relative URL when they are sent back from the WebApi
                FixPostFilesRelativeUrlConfigurator.ConfigureFixPostFilesRelativeUrl(cfg, postFilesRelativeUrlFixer);
                // Lets Map build a DTO-to-model map on first use instead of requiring every pair
                // to be declared.
                cfg.CreateMissingTypeMaps = true;
            });
            _mapper = config.CreateMapper();

            // Registers the server's vendor JSON content types so ReadAsAsync with Formatters can
            // read responses labelled with them.
            Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/vnd.raltezo.api.basic+json"));
            Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/vnd.raltezo.api.full+json"));
            Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/vnd.raltezo.api.search+json"));
        }

        public void InitializeDefaultContext()
        {
            // Sets the public authentication context on the shared resolver.
            _apiContextResolver.SetApiContext(AsgardExtraApiContexts.PublicAuthContextName, AsgardExtraApiContexts.PublicAuthContextValue);
        }

        protected override Uri GetBaseAddress()
        {
            // The uri must end with '/', else 3 bad things will happen.
            // Cf. https://msdn.microsoft.com/en-us/library/system.net.http.httpclient.baseaddress(v=vs.110).aspx#Remarks
            return new Uri(_serverSettingsProvider.GetSettings().ServerUrl.EnsureEndsWith("/"));
        }

        protected override void ConfigureClient(HttpClient client)
        {
            // Base setup runs first, then the two identity headers are added and sent with every
            // request from this client.
            base.ConfigureClient(client);

            client.DefaultRequestHeaders.Add(RestHeaders.ClientId, _appInfoProvider.ClientId);
            client.DefaultRequestHeaders.Add(RestHeaders.DeviceId, DeviceId);
        }

        public async Task<CollectionDTO<TItemDTO>> GetPagedCollectionAsync<TItemDTO>(IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = DefaultCollectionsJsonName, CancellationToken cancellationToken = new CancellationToken()) 
            where TItemDTO : IDTO
        {
            // Uses the shared client, then loads every page into one list.
            var client = await GetClientAsync().ConfigureAwait(false);
            return await GetPagedCollectionAsync(client, request, parseError, collectionName, cancellationToken);
        }
        
        public async Task<PageResultDTO<TItemDTO>> GetFirstPageAsync<TItemDTO>(IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = DefaultCollectionsJsonName, CancellationToken cancellationToken = new CancellationToken()) 
            where TItemDTO : IDTO
        {
            var client = await GetClientAsync().ConfigureAwait(false);
            // No ETag and no next URL: the request's own URI is used and the consistency check is
            // skipped.
            return await GetPageResultAsync<TItemDTO>(client, request, parseError, collectionName, null, null, cancellationToken);
        }

        public async Task<PageResultDTO<TItemDTO>> GetNextPageAsync<TItemDTO>(PageResultDTO<TItemDTO> previousPage, CancellationToken cancellationToken = new CancellationToken()) 
            where TItemDTO : IDTO
        {
            var client = await GetClientAsync().ConfigureAwait(false);
            // The original request, parse settings and collection name come from the previous
            // page, with its ETag and next URL; if NextPageUrl is null the request falls back to
            // the original URI.
            return await GetPageResultAsync(client, previousPage.InitialRequest, previousPage.ParseError, previousPage.CollectionName, previousPage.ETag, previousPage.NextPageUrl, cancellationToken);
        }


        /// <summary>
        /// Client-bound forms of the paging calls, so all pages of one collection load through the
        /// same HttpClient.
        /// </summary>
        private Task<PageResultDTO<TItemDTO>> GetFirstPageAsync<TItemDTO>(HttpClient client, IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = DefaultCollectionsJsonName, CancellationToken cancellationToken = new CancellationToken())
            where TItemDTO : IDTO
        {
            return GetPageResultAsync<TItemDTO>(client, request, parseError, collectionName, null, null, cancellationToken);
        }

        private Task<PageResultDTO<TItemDTO>> GetNextPageAsync<TItemDTO>(HttpClient client, PageResultDTO<TItemDTO> previousPage, CancellationToken cancellationToken = new CancellationToken())
            where TItemDTO : IDTO
        {
            return GetPageResultAsync(client, previousPage.InitialRequest, previousPage.ParseError, previousPage.CollectionName, previousPage.ETag, previousPage.NextPageUrl, cancellationToken);
        }

        private async Task<CollectionDTO<TItemDTO>> GetPagedCollectionAsync<TItemDTO>(HttpClient client, IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = DefaultCollectionsJsonName, CancellationToken cancellationToken = new CancellationToken())
            where TItemDTO : IDTO
        {
            var allItems = new List<TItemDTO>();
            // The first two callbacks fetch pages, the third appends each page's items, and the
            // fourth empties the list, so a reload that starts over after it is called does not
            // repeat items.
            await PageResult<TItemDTO>.LazilyLoadPagesAsync(
                () => GetFirstPageAsync<TItemDTO>(client, request, parseError, collectionName, cancellationToken),
                previousPage => GetNextPageAsync<TItemDTO>(client, previousPage, cancellationToken),
                items =>
                {
                    allItems.AddRange(items);
                    return Task.CompletedTask;
                },
                () =>
                {
                    allItems.Clear();
                    return Task.CompletedTask;
                });
            // The result holds only Items; paging data such as the ETag is not carried over.
            return new CollectionDTO<TItemDTO>{ Items = allItems };
        }

        private async Task<PageResultDTO<TItemDTO>> GetPageResultAsync<TItemDTO>(HttpClient client, IRequest<CollectionDTO<TItemDTO>> request, ParseError parseError, string collectionName = DefaultCollectionsJsonName, string previousETag = null, string nextPageUrl = null, CancellationToken cancellationToken = new CancellationToken())
            where TItemDTO : IDTO
        {
            // Metadata for the request type, used below to detect the "postfiles" context.
            var requestMetadata = RequestHelper.GetOrAddRequestMetadata(request.GetType());
            var httpRequest = CreateHttpRequest(request);
            if (nextPageUrl != null)
            {
                // A relative link, resolved against the client's base address, replaces the
                // request's URI.
                httpRequest.RequestUri = new Uri(nextPageUrl, UriKind.Relative);
            }

            using (var response = await GetResponseMessageAsync(client, httpRequest, parseError, false, null, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                // Null when the response has no ETag header.
                var eTag = response.Headers.GetValueOrDefault("ETag");

                // Later pages must return the same ETag as the page before; a page missing its
                // ETag also fails here, because a stored ETag never equals null.
                if (previousETag != null && !previousETag.Equals(eTag))
                {
                    throw new ResultNoLongerConsistentException("The collection has changed while loading the pages. You must restart from the beginning to ensure consistent results.");
                }

                // The body is read as a generic JObject first so that the item array can be taken
                // from a chosen property name.
                var collectionToken = await response.Content.ReadAsAsync<JObject>(Formatters, cancellationToken).ConfigureAwait(false);
                // Null, not empty, when the response lacks the collection property.
                var items = collectionToken[collectionName]?.ToObject<IReadOnlyCollection<TItemDTO>>(Formatters.JsonFormatter.CreateJsonSerializer());
                var linkRawHeader =  response.Headers.GetValueOrDefault("Link");
                string nextHref = null;
                if (linkRawHeader != null)
                {
                    //RFC/5988 Section 5 Link Relation Types
                    //https://tools.ietf.org/html/rfc5988#section-5
                    //“next” Refers to the next collection in a series of collections.
                    var linkHeader = LinkHeaderValue.ParseLinks(linkRawHeader).FirstOrDefault(lnk => lnk.Relation == "next");
                    //postfiles : fix wrong URL added by AspWebApi error in URL building
                    if (requestMetadata.ContextName == "postfiles")
                    {
                        // Links in this context need the same fixer the mapper uses for other
                        // post-files URLs.
                        nextHref = _postFilesRelativeUrlFixer.FixPostFilesRelativeUrl(linkHeader?.Url);
                    }
                    else
                    {
                        nextHref = linkHeader?.Url;
                    }
                }

                // The page keeps the request and its settings so that GetNextPageAsync can repeat
                // the request.
                return new PageResultDTO<TItemDTO>(request, parseError, collectionName, items, eTag, nextHref);
            }
        }

        public async Task CheckConnectionSettingsAsync(string serverUrl, string workspace, ProxyProfile proxyProfile, CancellationToken cancellationToken)
        {
            // The proxy is picked from the profile; each candidate is probed against the tested
            // server URL, not the stored settings.
            var proxy = await _proxyInitializationService.GetProxyFromProfileAsync(proxyProfile, new Uri(serverUrl.EnsureEndsWith("/")), async (p, ct) =>
            {
                await CheckProxyAsync(p, serverUrl, ct).ConfigureAwait(false);
            }, cancellationToken).ConfigureAwait(false);

            // A separate client for the given URL, disposed after the check, so the main client's
            // settings stay unchanged.
            using (var client = CreateNewLightClient(proxy, true, serverUrl: serverUrl))
            {
                var request = new WorkspaceExistsRequest
                {
                    Workspace = workspace,
                };

                using (var response = await SendHttpAsync(client, request, ParseError, true, null, cancellationToken).ConfigureAwait(false))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 for the workspace becomes ItemNotFoundException with no keys;
                        // other non-success codes fail at EnsureSuccessStatusCode.
                        throw new ItemNotFoundException(new string[0], "Item not found");
                    }

                    response.EnsureSuccessStatusCode();
                }
            }
        }

        protected override IEnumerable<DelegatingHandler> GetAdditionalHandlers()
        {
            // Adds only the authentication handler to the pipeline the base class builds.
            yield return _handlerFactory.CreateAuthenticationHandler();
        }

        public override HttpRequestMessage CreateHttpRequest(HttpMethod method, string requestUri)
        {
            var message = base.CreateHttpRequest(method, requestUri);
            // Stamps each request with the container current at creation time; later login or
            // logout does not change requests already built.
            message.SetProperty(CredentialsContainerPropertyName, _credentialsContainer);
            return message;
        }
        
        public async Task<DetailedUser> LoginAsync(OAuthCredentialsContainer credentialsContainer, CancellationToken cancellationToken)
        {
            // The client and proxy are ready before any credential state changes.
            await InitializeClientAndProxyAsync().ConfigureAwait(false);
            // Old credentials and authorization are dropped first, so a failed login leaves the
            // service logged out.
            SetCredentials(null, true);

            var request = new GetCurrentUserRequest();
            var httpRequest = CreateHttpRequest(request);
            // The new credentials ride on this request only; they are not yet shared with other
            // requests.
            httpRequest.SetProperty(CredentialsContainerPropertyName, credentialsContainer);

            var result = await GetResponseAsync<DetailedUserDTO>(httpRequest, ParseError, cancellationToken).ConfigureAwait(false);
            // Reached only if the user call succeeded; from now on every created request carries
            // this container.
            SetCredentials(credentialsContainer, false);
            // Uses the instance mapper so the post-files URL fix also applies to the user.
            return MappingWithMapperInstanceExtensions.Map<DetailedUserDTO>(_mapper, result).To<DetailedUser>();
        }

        public Task LogoutAsync()
        {
            // Cookies go first, then credentials and authorization, so no later request can reuse
            // the old session.
            ClearCookies();
            SetCredentials(null, true);
            return Task.CompletedTask;
        }

        private void SetCredentials(OAuthCredentialsContainer container, bool clearAuthorization)
        {
            // Replaced even when clearAuthorization is false, as at the end of a successful login.
            _credentialsContainer = container;

            if (clearAuthorization)
            {
                ClearAuthorization();
            }
        }

        protected override async Task CheckServerConnectivityCoreAsync(HttpClient client, Action<HttpRequestMessage> configureRequest = null, CancellationToken cancellationToken = new CancellationToken())
        {
            var request = new TestServerRequest();
            var httpRequest = CreateHttpRequest(request);
            // Lets the caller adjust the probe request, such as adding headers, before it is sent.
            configureRequest?.Invoke(httpRequest);
            // The response is disposed unread; the check passes if the call returns without an
            // exception.
            using (await GetResponseMessageAsync(client, httpRequest, ParseError, false, null, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
            }
        }
    }
}
