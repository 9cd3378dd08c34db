/*
 * Declares the asynchronous calls a client makes to a signing back end, covering client info, the
 * life of a collect, documents to sign, update checks and a connection probe. Every call except
 * the probe takes an application code. Calls on an existing collect pair its collect id with the
 * user's certificate public key.
 */
using SelbeVia.Core.Business;
using SelbeVia.Core.Update;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;

namespace SelbeVia.Communication
{
    public interface ISigningCommunicationService : ICommunicationServiceBase
    {
        Task<ClientInfo> GetClientInfoAsync(string applicationCode, CancellationToken cancellationToken = default);

        Task<CollectInfo> CreateCollectAsync(string applicationCode, string userCertificatePublicKey, string folderId, IList<DocumentToSign> documentsToSign, CancellationToken cancellationToken = default);

        /// <summary>
        /// This method and the two after it have no default token, so callers must pass one, even
        /// CancellationToken.None.
        /// </summary>
        Task<bool> SignCollectAsync(string applicationCode, string userCertificatePublicKey, IList<DigestToSign> digestsSigned, string collectId, CancellationToken cancellationToken);

        Task<CollectStatusInfo> GetCollectStatusAsync(string applicationCode, string userCertificatePublicKey, string collectId, CancellationToken cancellationToken);

        Task<CollectData> GetCollectAsync(string applicationCode, string userCertificatePublicKey, string collectId, CancellationToken cancellationToken);

        Task<bool> CancelCollectAsync(string applicationCode, string userCertificatePublicKey, string collectId, CancellationToken cancellationToken = default);

        Task<IList<DocumentToSign>> GetDocumentsToSignAsync(string applicationCode, string folderId, CancellationToken cancellationToken = default);

        Task<SignUpdateInfo> CheckForUpdatesAsync(string applicationCode, string version, CancellationToken cancellationToken = default);

        /// <summary>
        /// This probe takes no token, so callers cannot cancel it.
        /// </summary>
        Task<bool> CheckConnectionAsync();
    }
}
