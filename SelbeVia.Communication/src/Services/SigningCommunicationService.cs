/*
 * Carries every call the application makes to the signing server, on top of the shared
 * communication base class. Each public method builds a request object, whose attributes give the
 * route and headers. It sends the request either through SendRequestAsync, which reads the answer
 * straight into its model type, or through SendAsync followed by an AutoMapper map from the DTO to
 * the model. Every send carries an error parser bound to the application code, so an error answer
 * can name the rejected code. Listed documents are also downloaded here, each into a local file
 * under the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SelbeVia.Communication.DTO;
using SelbeVia.Communication.Requests;
using SelbeVia.Core.Business;
using SelbeVia.Core.Exceptions;
using SelbeVia.Core.Settings;
using SelbeVia.Core.Update;
using ZenvoTro.Communication;
using ZenvoTro.Communication.CommunicationServices;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Text;
using ZenvoTro.Util.Threading;
using ZenvoTro.Util.Unity;

namespace SelbeVia.Communication.Services
{
    /// <summary>
    /// Talks to the signing server at <see cref="ServerSettings.ServerUrl"/>: the application code goes in the
    /// X-Application-Code header, the signer's certificate in X-User-Certificate, and an error answer
    /// ({errorMsg, errorLabel}) becomes the exception of its <see cref="SignServerExceptionCode"/>.
    /// </summary>
    public class SigningCommunicationService : CommunicationServiceBase, ISigningCommunicationService
    {
        private readonly IReadOnlyServerSettingsProvider _serverSettingsProvider;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IMapper _mapper;

        public SigningCommunicationService(
            ILoggerFactory loggerFactory,
            IDeviceInfoProvider deviceInfoProvider,
            IAppInfoProvider appInfoProvider,
            IReadOnlyServerSettingsProvider serverSettingsProvider,
            ISettingsProvider settingsProvider,
            ITimeService timeService,
            IHttpHandlerFactory handlerFactory,
            ISleeper sleeper,
            IProxyInitializationService proxyInitializationService,
            IRequestHelper requestHelper,
            INetworkAppSettingsChangeNotifier networkSettingsChangeNotifier,
            ILanguageService languageService,
            OptionalDependency<RequestLoggingHandler> requestLoggingHandlerProvider)
            : base(
                deviceInfoProvider,
                appInfoProvider,
                serverSettingsProvider,
                timeService,
                handlerFactory,
                requestHelper,
                sleeper,
                proxyInitializationService,
                loggerFactory,
                networkSettingsChangeNotifier,
                languageService,
                requestLoggingHandlerProvider)
        {
            _serverSettingsProvider = serverSettingsProvider;
            _settingsProvider = settingsProvider;
            // The mapper has no explicit maps. CreateMissingTypeMaps builds each DTO-to-model map
            // on first use by matching property names. With inline map validation off, a
            // destination property that has no source is left at its default instead of making the
            // map fail.
            _mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMissingTypeMaps = true;
                cfg.ValidateInlineMaps = false;
            }).CreateMapper();
            // Bodies use camelCase property names, and enums travel as their names rather than
            // their numbers.
            SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            SerializerSettings.Converters.Add(new StringEnumConverter());
        }

        protected override Uri GetBaseAddress()
        {
            // The base must end with a slash because relative routes such as api/ping are resolved
            // against it. A base path /sign without the slash would send the ping to /api/ping
            // instead of /sign/api/ping.
            return new Uri(_serverSettingsProvider.GetSettings().ServerUrl.EnsureEndsWith("/"));
        }

        public Task<ClientInfo> GetClientInfoAsync(string applicationCode, CancellationToken cancellationToken = default)
        {
            // The answer is read straight into ClientInfo, with no DTO mapping.
            return SendRequestAsync(new GetClientInfoRequest { ApplicationCode = applicationCode }, applicationCode, cancellationToken);
        }

        /// <summary>
        /// Gets the documents of a folder (none without one), each downloaded into the folder's directory under
        /// <see cref="SignSettings.TemporaryFolderPath"/>; a document that cannot be downloaded carries its <see cref="DocumentError"/>.
        /// </summary>
        public async Task<IList<DocumentToSign>> GetDocumentsToSignAsync(string applicationCode, string folderId, CancellationToken cancellationToken = default)
        {
            List<DocumentsToSignDTO> documents = await SendRequestAsync(new GetDocumentsToSignRequest { ApplicationCode = applicationCode, FolderId = folderId }, applicationCode, cancellationToken).ConfigureAwait(false);
            // When there is no folder id, the empty segment leaves the path as the temporary
            // folder itself, so the files land directly in it.
            string folderPath = Path.Combine(_settingsProvider.GetSettings<SignSettings>().TemporaryFolderPath, folderId ?? "");
            var documentsToSign = new List<DocumentToSign>();
            // Documents are downloaded one at a time in the server's order. A failed download
            // still adds an entry carrying its error, so the result holds one item per listed
            // document. A cancellation, however, stops the whole listing.
            foreach (DocumentsToSignDTO document in documents)
            {
                documentsToSign.Add(await DownloadDocumentAsync(document, folderPath, cancellationToken).ConfigureAwait(false));
            }
            return documentsToSign;
        }

        public async Task<CollectInfo> CreateCollectAsync(string applicationCode, string userCertificatePublicKey, string folderId, IList<DocumentToSign> documentsToSign, CancellationToken cancellationToken = default)
        {
            var request = new CreateCollectRequest
            {
                ApplicationCode = applicationCode,
                UserCertificate = userCertificatePublicKey,
                FolderId = folderId,
                Documents = documentsToSign.Select(d => _mapper.Map<DocumentsToSignDTO>(d)).ToList()
            };
            // SendAsync returns the CollectInfoDTO, which is then mapped to the CollectInfo model.
            return _mapper.Map<CollectInfo>(await SendAsync(request, ParseErrorOf(applicationCode), cancellationToken: cancellationToken).ConfigureAwait(false));
        }

        /// <summary>
        /// Sends the signatures of a collect; false when the server refuses them (the collect failed).
        /// </summary>
        public async Task<bool> SignCollectAsync(string applicationCode, string userCertificatePublicKey, IList<DigestToSign> digestsSigned, string collectId, CancellationToken cancellationToken)
        {
            var request = new SignCollectRequest { ApplicationCode = applicationCode, UserCertificate = userCertificatePublicKey, CollectId = collectId, DigestToSigns = digestsSigned };
            // Only a Failed status returns false; every other status the server reports returns
            // true.
            return (await SendRequestAsync(request, applicationCode, cancellationToken).ConfigureAwait(false)).Status != CollectStatus.Failed;
        }

        public Task<CollectStatusInfo> GetCollectStatusAsync(string applicationCode, string userCertificatePublicKey, string collectId, CancellationToken cancellationToken)
        {
            return SendRequestAsync(new GetCollectStatusRequest { ApplicationCode = applicationCode, UserCertificate = userCertificatePublicKey, CollectId = collectId }, applicationCode, cancellationToken);
        }

        public async Task<CollectData> GetCollectAsync(string applicationCode, string userCertificatePublicKey, string collectId, CancellationToken cancellationToken)
        {
            var request = new GetCollectRequest { ApplicationCode = applicationCode, UserCertificate = userCertificatePublicKey, CollectId = collectId };
            // The CollectDataDTO, with its list of signed documents, is mapped into CollectData.
            return _mapper.Map<CollectData>(await SendAsync(request, ParseErrorOf(applicationCode), cancellationToken: cancellationToken).ConfigureAwait(false));
        }

        /// <summary>
        /// Cancels a collect; false when it can no longer be (already signed or failed).
        /// </summary>
        public async Task<bool> CancelCollectAsync(string applicationCode, string userCertificatePublicKey, string collectId, CancellationToken cancellationToken = default)
        {
            var request = new CancelCollectRequest { ApplicationCode = applicationCode, UserCertificate = userCertificatePublicKey, CollectId = collectId };
            // Only a Cancelled status returns true; a collect reported in any other state returns
            // false.
            return (await SendRequestAsync(request, applicationCode, cancellationToken).ConfigureAwait(false)).Status == CollectStatus.Cancelled;
        }

        public async Task<SignUpdateInfo> CheckForUpdatesAsync(string applicationCode, string version, CancellationToken cancellationToken = default)
        {
            var request = new GetUpdateInfoRequest { ApplicationCode = applicationCode, Version = version };
            // The DTO is mapped into SignUpdateInfo, whose DownloadUrl the update manager later
            // downloads from.
            return _mapper.Map<SignUpdateInfo>(await SendAsync(request, ParseErrorOf(applicationCode), cancellationToken: cancellationToken).ConfigureAwait(false));
        }

        public Task<bool> CheckConnectionAsync()
        {
            // Returns the base class's result for the ping built in
            // CheckServerConnectivityCoreAsync below.
            return TryCheckServerConnectivityAsync(CancellationToken.None);
        }

        protected override async Task CheckServerConnectivityCoreAsync(HttpClient client, Action<HttpRequestMessage> configureRequest = null, CancellationToken cancellationToken = default)
        {
            // The ping goes to api/ping without the application code; the caller may adjust the
            // message before it is sent.
            HttpRequestMessage request = CreateHttpRequest(new PingRequest());
            configureRequest?.Invoke(request);
            // Nothing in the response is read, and it is disposed at once. A failure surfaces as
            // the exception that the parameterless-code ParseError builds.
            using (await GetResponseMessageAsync(client, request, ParseError, false, null, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
            }
        }

        protected override Exception ParseError(string responseErrorBody, HttpStatusCode httpStatusCode, Exception originalException)
        {
            // With no application code, an AppCodeUnknown answer yields an
            // UnknownApplicationCodeException whose code is null.
            return ParseError(responseErrorBody, httpStatusCode, originalException, null);
        }

        /// <summary>
        /// Sends a request whose answer is read straight into its type (a model or a list, which are not DTOs).
        /// </summary>
        private Task<TResponse> SendRequestAsync<TResponse>(IRequest<TResponse> request, string applicationCode, CancellationToken cancellationToken)
        {
            return GetResponseAsync<TResponse>(CreateHttpRequest(request), ParseErrorOf(applicationCode), cancellationToken);
        }

        private ParseError ParseErrorOf(string applicationCode)
        {
            // Captures the application code in a closure so that UnknownApplicationCodeException
            // can name the code the server rejected.
            return (body, status, originalException) => ParseError(body, status, originalException, applicationCode);
        }

        private Exception ParseError(string responseErrorBody, HttpStatusCode httpStatusCode, Exception originalException, string applicationCode)
        {
            ErrorDTO error;
            try
            {
                // A body that is not valid JSON leaves error null, so it falls through to the base
                // class's generic handling below.
                error = JsonConvert.DeserializeObject<ErrorDTO>(responseErrorBody);
            }
            catch (JsonException)
            {
                error = null;
            }

            // A body without a label, such as plain text or JSON with no errorLabel, gets the base
            // class's generic exception.
            if (error?.Label == null)
            {
                return base.ParseError(responseErrorBody, httpStatusCode, originalException);
            }

            SignServerExceptionCode code;
            try
            {
                // The label is wrapped in a JValue and converted to the enum the way Newtonsoft
                // reads a JSON string. A label with no matching member throws ArgumentException
                // and becomes Unknown, which the default branch below turns into a plain
                // SignServerException.
                code = new JValue(error.Label).ToObject<SignServerExceptionCode>();
            }
            catch (ArgumentException)
            {
                code = SignServerExceptionCode.Unknown;
            }

            // Each known label gets its own exception type, which lets callers catch it on its
            // own. Labels without a case, Unknown included, become a SignServerException that
            // carries the code.
            switch (code)
            {
                case SignServerExceptionCode.DistinguishedNameUnknown:
                    return new DistinguishedNameUnknownException(error.Message, originalException);
                case SignServerExceptionCode.AppCodeUnknown:
                    // Only this exception receives the application code; on the ping path that
                    // code is null.
                    return new UnknownApplicationCodeException(applicationCode, error.Message, originalException);
                case SignServerExceptionCode.CollectUnknown:
                    return new CollectUnknownException(error.Message, originalException);
                case SignServerExceptionCode.AccountLocked:
                    return new AccountException(error.Message, originalException);
                case SignServerExceptionCode.UnsupportedDocumentKind:
                    return new UnsupportedDocumentKindException(error.Message, originalException);
                case SignServerExceptionCode.FolderIdUnknown:
                    return new FolderIdUnknownException(error.Message, originalException);
                default:
                    return new SignServerException(error.Message, code, originalException);
            }
        }

        private async Task<DocumentToSign> DownloadDocumentAsync(DocumentsToSignDTO document, string folderPath, CancellationToken cancellationToken)
        {
            // The local path is computed before the download, so it is returned even when the
            // download fails.
            string filePath = Path.Combine(folderPath, document.Name);
            var error = DocumentError.None;
            try
            {
                // Creates the folder, along with any missing parents, on first use; it does
                // nothing when the folder already exists.
                Directory.CreateDirectory(folderPath);
                // File.Create overwrites an existing file of the same name, so listing the same
                // folder again replaces the earlier downloads.
                using (FileStream stream = File.Create(filePath))
                {
                    await DownloadAsync(document.DownloadUrl, stream, cancellationToken: cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // Cancellation is excluded by the filter and propagates. Every other failure is
                // recorded: UnauthorizedAccessException as UnauthorizedAccess, and any IOException
                // as IO, including FileNotFoundException, which derives from it. Anything else,
                // such as an error thrown by the download request, is recorded as FileNotFound.
                error = ex is UnauthorizedAccessException ? DocumentError.UnauthorizedAccess : ex is IOException ? DocumentError.IO : DocumentError.FileNotFound;
            }

            // Failed and successful documents are built alike. The path, kind, signed-document
            // directory and LocalDocumentId all come from the server's entry, and only the error
            // differs.
            return new DocumentToSign(filePath, document.Kind, error, document.SignedDocumentLocalDirectory) { LocalDocumentId = document.LocalDocumentId };
        }
    }
}
