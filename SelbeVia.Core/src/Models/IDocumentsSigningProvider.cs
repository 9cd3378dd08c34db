/*
 * Contract for collecting documents to sign by path, announcing additions and initialization
 * through events, holding a certificate and a folder identifier, and signing asynchronously with
 * cancellation.
 */
using SelbeVia.Core.Business;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace SelbeVia.Core.Models
{
	public interface IDocumentsSigningProvider
	{
		void Reset();
		DocumentToSign AddDocumentToSign(DocumentToSign doc);
		DocumentToSign AddDocumentToSign(string path);

		event EventHandler<AddedDocumentToSignEventArgs> AddedDocumentToSign;

		event EventHandler<InitCompletedEventArgs> InitCompleted;

		void RemoveDocument(string path);

		bool ExistDocument(string path);

		/// <summary>
		/// Takes the certificate's distinguished name, public key and thumbprint together; only the
		/// thumbprint can be read back.
		/// </summary>
		void ChangeCertificate(string certificateDistinguishedName, string certificatePublicKey, string certificateThumbprint);

		string CertificateThumbprint { get; }

		string FolderId { get; set; }

		Task<string> SignAsync(CancellationToken cancellationToken);

		Task<string> GetSignFolderPathAsync(string appTempPath);

		Task TryRemoveTemporaryDocumentsAsync();
	}
}
