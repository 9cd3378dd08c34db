// Stand-in for the signing server (see Program.cs): the JSON bodies it reads and writes. Their names are
// those of SelbeVia.Communication's DTOs and SelbeVia.Core's models, in camelCase.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace SigningServer
{
    /// <summary>
    /// An application known to the server (ClientInfo).
    /// </summary>
    public record ClientInfoMessage(string Name, string Support, string Cgu, string Logo, string Status, IList<string> ClientAppAuthorizations);

    /// <summary>
    /// A document to sign (DocumentsToSignDTO); <c>kind</c> is a SignType name, or its number.
    /// </summary>
    public record DocumentMessage(string Content, string Digest, JsonElement Kind, string Name, string DownloadUrl, string LocalDocumentId, string SignedDocumentLocalDirectory);

    public record CreateCollectMessage(string FolderId, IList<DocumentMessage> Documents);

    public record SignatureRequestMessage(string DocumentId, string CollectId, string DigestToSign);

    public record CollectInfoMessage(string Id, string Status, DateTime CreationDate, DateTime? SignatureDate, DateTime? CancellationDate, IList<SignatureRequestMessage> SignatureRequest);

    /// <summary>
    /// A signed digest sent back by the client (DigestToSign): <c>digest</c> holds the base64 signature.
    /// </summary>
    public record DigestMessage(string DocumentId, string Digest, JsonElement Kind);

    public record DigestsMessage(IList<DigestMessage> DigestToSigns);

    public record CollectStatusMessage(string Status);

    public record SignedDocumentMessage(string Content, string DocumentId, string Name);

    public record CollectDataMessage(string CollectId, IList<SignedDocumentMessage> Documents);

    public record UpdateInfoMessage(string DownloadUrl, bool UpToDate, string VersionTo, IDictionary<string, string> Metadata);

    /// <summary>
    /// The content of the data folder's update.json.
    /// </summary>
    public record UpdateFileMessage(string Version, string DownloadUrl, IDictionary<string, string> Metadata);

    public record SignatureCodeRequestMessage(string ApplicationCode, string FolderId, int? ValiditySeconds);

    public record SignatureCodeMessage(string SignatureCode);

    public record ErrorMessage(string ErrorMsg, string ErrorLabel);

    /// <summary>
    /// An error answered as an HTTP status and an <see cref="ErrorMessage"/> whose label is a SignServerExceptionCode name.
    /// </summary>
    public class SignServerError : Exception
    {
        public SignServerError(int statusCode, string label, string message) : base(message)
        {
            StatusCode = statusCode;
            Label = label;
        }

        public int StatusCode { get; }

        public string Label { get; }
    }
}
