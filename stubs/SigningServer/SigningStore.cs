// Stand-in for the signing server (see Program.cs): its applications, folders, collects and update
// information, held in memory and seeded from the data folder:
//   <data>/applications.json   { "<application code>": { name, support, cgu, logo, status, clientAppAuthorizations } }
//   <data>/update.json         { version, downloadUrl, metadata }
//   <data>/folders/<id>/       the documents of folder <id>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

namespace SigningServer
{
    internal class SigningStore
    {
        private const string Created = "CREATED";
        private const string Complete = "COMPLETE";
        private const string Failed = "FAILED";
        private const string Cancelled = "CANCELLED";

        private static readonly string[] _kinds = { "PAdES", "XAdES", "CAdES" };

        private readonly string _dataPath;
        private readonly Dictionary<string, ClientInfoMessage> _applications;
        private readonly Dictionary<string, Collect> _collects = new Dictionary<string, Collect>();

        public SigningStore(string dataPath)
        {
            _dataPath = dataPath;
            _applications = Read<Dictionary<string, ClientInfoMessage>>("applications.json");
        }

        public ClientInfoMessage GetApplication(string applicationCode)
        {
            if (applicationCode == null || !_applications.TryGetValue(applicationCode, out var application))
            {
                throw new SignServerError(404, "APP_CODE_UNKNOWN", $"Unknown application code '{applicationCode}'.");
            }
            return application;
        }

        public IList<DocumentMessage> GetDocuments(string applicationCode, string folderId, string baseUrl)
        {
            GetApplication(applicationCode);
            if (folderId == null)
            {
                return new List<DocumentMessage>();
            }
            return Directory.GetFiles(GetFolder(folderId)).OrderBy(f => f).Select(f =>
            {
                var name = Path.GetFileName(f);
                var content = File.ReadAllBytes(f);
                var kind = Path.GetExtension(f).ToLowerInvariant() switch { ".pdf" => "PAdES", ".xml" => "XAdES", _ => "CAdES" };
                var downloadUrl = $"{baseUrl}/api/folders/{Uri.EscapeDataString(folderId)}/documents/{Uri.EscapeDataString(name)}";
                return new DocumentMessage(Convert.ToBase64String(content), Convert.ToHexString(SHA256.HashData(content)).ToLowerInvariant(), JsonSerializer.SerializeToElement(kind), name, downloadUrl, name, null);
            }).ToList();
        }

        public byte[] ReadFolderDocument(string folderId, string documentId)
        {
            return File.ReadAllBytes(GetFolderFile(GetFolder(folderId), documentId));
        }

        public CollectInfoMessage CreateCollect(string applicationCode, string certificate, CreateCollectMessage request)
        {
            if (GetApplication(applicationCode).Status == "LOCKED")
            {
                throw new SignServerError(403, "ACCOUNT_LOCKED", "The account of this application is locked.");
            }
            var subject = LoadCertificate(certificate).Subject;
            var folder = request.FolderId == null ? null : GetFolder(request.FolderId);
            var collect = new Collect { Id = Guid.NewGuid().ToString("N"), ApplicationCode = applicationCode, Certificate = certificate, Subject = subject, Status = Created, CreationDate = DateTime.UtcNow };
            foreach (var document in request.Documents ?? new List<DocumentMessage>())
            {
                if (!_kinds.Contains(KindName(document.Kind)))
                {
                    throw new SignServerError(400, "UNSUPPORTED_DOCUMENT_KIND", $"Unsupported kind {document.Kind} for '{document.Name}'.");
                }
                var content = folder != null ? File.ReadAllBytes(GetFolderFile(folder, document.LocalDocumentId ?? document.Name)) : Decode(document);
                collect.Documents.Add(new CollectDocument { Id = Guid.NewGuid().ToString("N"), Name = document.Name, Content = content, DigestToSign = Convert.ToBase64String(SHA256.HashData(content)) });
            }
            lock (_collects)
            {
                _collects[collect.Id] = collect;
            }
            return ToInfo(collect);
        }

        public CollectStatusMessage SignCollect(string applicationCode, string certificate, string collectId, DigestsMessage request)
        {
            var collect = GetCollect(applicationCode, certificate, collectId);
            lock (collect)
            {
                if (collect.Status != Created)
                {
                    throw new SignServerError(409, "SERVER_ERROR", $"The collect is {collect.Status}.");
                }
                var signatures = request.DigestToSigns ?? new List<DigestMessage>();
                var unknown = signatures.FirstOrDefault(s => collect.Documents.All(d => d.Id != s.DocumentId));
                if (unknown != null)
                {
                    throw new SignServerError(404, "DOCUMENT_ID_UNKNOWN", $"Unknown document '{unknown.DocumentId}'.");
                }
                using (var rsa = LoadCertificate(certificate).GetRSAPublicKey())
                {
                    foreach (var document in collect.Documents)
                    {
                        var signature = signatures.FirstOrDefault(s => s.DocumentId == document.Id)?.Digest;
                        if (rsa == null || !Verify(rsa, document.DigestToSign, signature))
                        {
                            collect.Status = Failed;
                            return new CollectStatusMessage(collect.Status);
                        }
                        var trailer = $"\n-----BEGIN SIGNATURE-----\nSigner: {collect.Subject}\nSignature: {signature}\n-----END SIGNATURE-----\n";
                        document.SignedContent = document.Content.Concat(Encoding.UTF8.GetBytes(trailer)).ToArray();
                    }
                }
                collect.Status = Complete;
                collect.SignatureDate = DateTime.UtcNow;
                return new CollectStatusMessage(collect.Status);
            }
        }

        public CollectDataMessage GetSignedDocuments(string applicationCode, string certificate, string collectId)
        {
            var collect = GetCollect(applicationCode, certificate, collectId);
            lock (collect)
            {
                if (collect.Status != Complete)
                {
                    throw new SignServerError(409, "COLLECT_NOT_READY", $"The collect is {collect.Status}.");
                }
                return new CollectDataMessage(collect.Id, collect.Documents.Select(d => new SignedDocumentMessage(Convert.ToBase64String(d.SignedContent), d.Id, d.Name)).ToList());
            }
        }

        public CollectStatusMessage GetStatus(string applicationCode, string certificate, string collectId)
        {
            return new CollectStatusMessage(GetCollect(applicationCode, certificate, collectId).Status);
        }

        public CollectStatusMessage Cancel(string applicationCode, string certificate, string collectId)
        {
            var collect = GetCollect(applicationCode, certificate, collectId);
            lock (collect)
            {
                if (collect.Status == Created)
                {
                    collect.Status = Cancelled;
                    collect.CancellationDate = DateTime.UtcNow;
                }
                return new CollectStatusMessage(collect.Status);
            }
        }

        public UpdateInfoMessage CheckForUpdates(string applicationCode, string version)
        {
            GetApplication(applicationCode);
            if (!Version.TryParse(version, out var clientVersion))
            {
                throw new SignServerError(400, "SERVER_ERROR", $"Invalid version '{version}'.");
            }
            var update = Read<UpdateFileMessage>("update.json");
            return new UpdateInfoMessage(update.DownloadUrl, clientVersion >= Version.Parse(update.Version), update.Version, update.Metadata);
        }

        /// <summary>
        /// Gets the folder of the given id: a sub-folder of <c>&lt;data&gt;/folders</c>.
        /// </summary>
        public string GetFolder(string folderId)
        {
            var folders = Path.Combine(_dataPath, "folders");
            var folder = Directory.Exists(folders) ? Directory.GetDirectories(folders).FirstOrDefault(d => Path.GetFileName(d) == folderId) : null;
            return folder ?? throw new SignServerError(404, "FOLDER_ID_UNKNOWN", $"Unknown folder '{folderId}'.");
        }

        private static string GetFolderFile(string folder, string documentId)
        {
            return Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileName(f) == documentId)
                ?? throw new SignServerError(404, "DOCUMENT_ID_UNKNOWN", $"Unknown document '{documentId}'.");
        }

        private Collect GetCollect(string applicationCode, string certificate, string collectId)
        {
            GetApplication(applicationCode);
            Collect collect;
            lock (_collects)
            {
                _collects.TryGetValue(collectId, out collect);
            }
            if (collect == null || collect.ApplicationCode != applicationCode)
            {
                throw new SignServerError(404, "COLLECT_UNKNOWN", $"Unknown collect '{collectId}'.");
            }
            if (collect.Certificate != certificate)
            {
                throw new SignServerError(403, "DN_UNKNOWN", "The certificate is not the one of the collect.");
            }
            return collect;
        }

        private static X509Certificate2 LoadCertificate(string certificate)
        {
            try
            {
                return X509CertificateLoader.LoadCertificate(Convert.FromBase64String(certificate));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentNullException)
            {
                throw new SignServerError(403, "DN_UNKNOWN", "No readable signer certificate was sent.");
            }
        }

        private static byte[] Decode(DocumentMessage document)
        {
            try
            {
                return Convert.FromBase64String(document.Content);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentNullException)
            {
                throw new SignServerError(400, "DIGEST_CALCULATION_FAILED", $"No readable content for '{document.Name}'.");
            }
        }

        private static bool Verify(RSA rsa, string digestToSign, string signature)
        {
            try
            {
                return signature != null && rsa.VerifyData(Convert.FromBase64String(digestToSign), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static string KindName(JsonElement kind)
        {
            return kind.ValueKind == JsonValueKind.Number && kind.TryGetInt32(out var index) && index >= 0 && index < _kinds.Length ? _kinds[index]
                : kind.ValueKind == JsonValueKind.String ? kind.GetString() : null;
        }

        private T Read<T>(string fileName)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(_dataPath, fileName)), JsonSerializerOptions.Web);
        }

        private static CollectInfoMessage ToInfo(Collect collect)
        {
            return new CollectInfoMessage(collect.Id, collect.Status, collect.CreationDate, collect.SignatureDate, collect.CancellationDate,
                collect.Documents.Select(d => new SignatureRequestMessage(d.Id, collect.Id, d.DigestToSign)).ToList());
        }

        private class Collect
        {
            public string Id { get; set; }
            public string ApplicationCode { get; set; }
            public string Certificate { get; set; }
            public string Subject { get; set; }
            public string Status { get; set; }
            public DateTime CreationDate { get; set; }
            public DateTime? SignatureDate { get; set; }
            public DateTime? CancellationDate { get; set; }
            public List<CollectDocument> Documents { get; } = new List<CollectDocument>();
        }

        private class CollectDocument
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public byte[] Content { get; set; }
            public string DigestToSign { get; set; }
            public byte[] SignedContent { get; set; }
        }
    }
}
