using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelbeVia.Core.Business;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;

namespace SelbeVia.Business.Models
{
    /// <summary>
    /// Holds what the wizard gathers for a signature (folder id, documents, certificate) and signs it through <see cref="SigningProcess"/>.
    /// The sign folder, under the temporary folder of the settings, holds the documents of the folder id, or else the signed copies
    /// of the documents the user adds.
    /// </summary>
    public class DocumentsSigningProvider : IDocumentsSigningProvider
    {
        public const string SignFolderName = "Sign";

        private readonly SigningProcess _signingProcess;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// The list keeps documents in the order they were added, and duplicates are allowed.
        /// Callers check ExistDocument first.
        /// </summary>
        private readonly List<DocumentToSign> _documents = new List<DocumentToSign>();
        private string _certificatePublicKey;
        private string _folderId;

        public event EventHandler<AddedDocumentToSignEventArgs> AddedDocumentToSign;

        public event EventHandler<InitCompletedEventArgs> InitCompleted;

        public DocumentsSigningProvider(SigningProcess signingProcess, ISettingsProvider settingsProvider, IFileSystemProvider fileSystemProvider, ILoggerFactory loggerFactory)
        {
            _signingProcess = signingProcess;
            _settingsProvider = settingsProvider;
            _fileSystemProvider = fileSystemProvider;
            _logger = loggerFactory.CreateLogger<DocumentsSigningProvider>();
        }

        /// <summary>
        /// This is null until ChangeCertificate is called, and null again after Reset.
        /// </summary>
        public string CertificateThumbprint { get; private set; }

        /// <summary>
        /// Gets or sets the folder of the signing server whose documents are signed; setting it raises <see cref="InitCompleted"/>.
        /// </summary>
        public string FolderId
        {
            get => _folderId;
            set
            {
                _folderId = value;
                // The event is raised on every set, even with an unchanged value. Its flag is true
                // only for a non-empty id.
                InitCompleted?.Invoke(this, new InitCompletedEventArgs(!string.IsNullOrEmpty(value)));
            }
        }

        /// <summary>
        /// FolderId is kept, so the next signature reuses the same sign folder.
        /// </summary>
        public void Reset()
        {
            _documents.Clear();
            _certificatePublicKey = null;
            CertificateThumbprint = null;
        }

        public DocumentToSign AddDocumentToSign(DocumentToSign doc)
        {
            _documents.Add(doc);
            AddedDocumentToSign?.Invoke(this, new AddedDocumentToSignEventArgs(doc));
            return doc;
        }

        public DocumentToSign AddDocumentToSign(string path)
        {
            // The signed copy's directory is fixed when the document is added. With temporary
            // folder "C:\T" it is "C:\T\Sign", or "C:\T\42" when FolderId is "42". Changing
            // FolderId later does not move documents already added.
            var signFolderPath = GetSignFolderPath(_settingsProvider.GetSettings<SignSettings>().TemporaryFolderPath);
            return AddDocumentToSign(new DocumentToSign(path, signedDocumentLocalDirectory: signFolderPath));
        }

        public void RemoveDocument(string path)
        {
            // Removes every entry with that path. The comparison is case-sensitive and ordinal.
            _documents.RemoveAll(d => d.FilePath == path);
        }

        public bool ExistDocument(string path)
        {
            return _documents.Any(d => d.FilePath == path);
        }

        public void ChangeCertificate(string certificateDistinguishedName, string certificatePublicKey, string certificateThumbprint)
        {
            // Only the name and thumbprint are logged, not the public key.
            _logger.Info().WithMessage($"Certificate chosen: {certificateDistinguishedName} ({certificateThumbprint})").Log();
            _certificatePublicKey = certificatePublicKey;
            CertificateThumbprint = certificateThumbprint;
        }

        /// <summary>
        /// Signs the documents with the chosen certificate.
        /// </summary>
        /// <returns>The error message, or null when the signature succeeded or was cancelled.</returns>
        public async Task<string> SignAsync(CancellationToken cancellationToken)
        {
            // Called only to create the sign folder before the signed copies are written.
            await GetSignFolderPathAsync(_settingsProvider.GetSettings<SignSettings>().TemporaryFolderPath);
            return await _signingProcess.SignAsync(FolderId, CertificateThumbprint, _certificatePublicKey, _documents, cancellationToken);
        }

        /// <summary>
        /// Gets the sign folder under the given temporary folder, creating it if needed.
        /// </summary>
        public async Task<string> GetSignFolderPathAsync(string appTempPath)
        {
            var folder = await _fileSystemProvider.GetFolderAsync(GetSignFolderPath(appTempPath));
            await folder.CreateAsync();
            return folder.Path;
        }

        private string GetSignFolderPath(string appTempPath)
        {
            // An empty or null FolderId falls back to the shared "Sign" folder.
            return Path.Combine(appTempPath, string.IsNullOrEmpty(FolderId) ? SignFolderName : FolderId);
        }

        /// <summary>
        /// Deletes the files of the sign folder, leaving those in use.
        /// </summary>
        public async Task TryRemoveTemporaryDocumentsAsync()
        {
            // Only the folder of the current FolderId is cleaned.
            var folder = await _fileSystemProvider.GetFolderAsync(GetSignFolderPath(_settingsProvider.GetSettings<SignSettings>().TemporaryFolderPath));
            if (!await folder.ExistsAsync())
            {
                return;
            }

            foreach (var file in await folder.GetFilesAsync())
            {
                try
                {
                    // A failed delete, such as a file in use, is logged and the loop moves on to
                    // the rest.
                    await file.DeleteAsync();
                }
                catch (Exception ex)
                {
                    _logger.Warning().WithException(ex).WithMessage($"Could not remove the temporary document {file.Path}").Log();
                }
            }
        }
    }
}
