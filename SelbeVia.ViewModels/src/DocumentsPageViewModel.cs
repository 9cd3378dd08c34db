/*
 * Lists the documents of a signing folder in a wizard page. The folder's documents are fetched
 * from a signing communication service and handed to a signing provider, and local files can be
 * added by browsing. The view-facing Files collection is filled only through the provider's
 * AddedDocumentToSign event, so provider and list stay in step. Any change to Files re-raises
 * CanMoveNext. Loading problems are reported by raising ErrorLoadingDocuments with a localized
 * message.
 */
using ZenvoTro.Core;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;
using NString;
using SelbeVia.Communication;
using SelbeVia.Core.Business;
using SelbeVia.Core.Exceptions;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SelbeVia.Localization;
using SelbeVia.ViewModels.Services;

namespace SelbeVia.ViewModels
{
    public class DocumentsPageViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Raised with a ready-to-show message when loading fails, whether the failure is a
        /// returned error string or a caught exception.
        /// </summary>
        public event EventHandler<string> ErrorLoadingDocuments;

        private readonly IDocumentsSigningProvider _documentsSigningProvider;
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly IFileSelectionProvider _fileSelectionProvider;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ISettingsProvider _settingsProvider;
        private readonly ILauncher _launcher;
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;
        private readonly ICursorService _cursorService;

        public ObservableCollection<FileViewModel> Files { get; }

        public DocumentsPageViewModel(IFileSelectionProvider fileSelectionProvider,
                                      ILauncher launcher,
                                      ILoggerFactory loggerFactory,
                                      IDocumentsSigningProvider documentsSigningProvider,
                                      IDialogService dialogService,
                                      ISettingsProvider settingsProvider,
                                      ISigningCommunicationService signingCommunicationService,
                                      ICursorService cursorService,
                                      IFileSystemProvider fileSystemProvider)
                                            : base(documentsSigningProvider, loggerFactory)
        {
            Files = new ObservableCollection<FileViewModel>();
            _launcher = launcher;
            _logger = loggerFactory.CreateLogger<DocumentsPageViewModel>();
            _documentsSigningProvider = documentsSigningProvider;
            _fileSelectionProvider = fileSelectionProvider;
            _fileSystemProvider = fileSystemProvider;
            _signingCommunicationService = signingCommunicationService;
            _dialogService = dialogService;
            _settingsProvider = settingsProvider;
            _cursorService = cursorService;

            // Both handlers are attached for the lifetime of this view model and are never
            // detached here.
            _documentsSigningProvider.AddedDocumentToSign += _documentsSigningProvider_AddedDocumentToSign;
            _documentsSigningProvider.InitCompleted += _documentsSigningProvider_InitCompleted;
            // CanMoveNext is computed from Files.Count, so every add, remove or clear must notify
            // for the wizard's Next button to refresh.
            Files.CollectionChanged += (s, e) => OnPropertyChanged(nameof(CanMoveNext));
        }

        /// <summary>
        /// Notifies bindings of HasFolderId once the provider's initialization finishes, so views
        /// read it again after FolderId may have been set.
        /// </summary>
        private void _documentsSigningProvider_InitCompleted(object sender, InitCompletedEventArgs e)
        {
            OnPropertyChanged(nameof(HasFolderId));
        }

        /// <summary>
        /// This is the only place items are added to Files, so each document the provider accepts
        /// appears here as a FileViewModel.
        /// </summary>
        private void _documentsSigningProvider_AddedDocumentToSign(object sender, AddedDocumentToSignEventArgs e)
        {
            Files.Add(new FileViewModel(e.DocumentToSign));
        }

        public override string DisplayName => Strings.DocumentsPageTitle;

        public override string IconName => "\xE9DA";

        public override string Description => Strings.DocumentsPageDescription;

        public override string NextButtonText => Strings.MainWindowWizardNextButtonText;

        public override bool CanMoveNext => Files.Count > 0;

        internal override async Task LoadAsync()
        {
            await base.LoadAsync();

            // Fetching only when Files is empty stops a repeat visit to this page from loading the
            // folder's documents twice.
            if (Files.Count == 0)
            {
                try
                {
                    var error = string.Empty;
                    // Disposing the wait cursor before reporting means the cursor is restored
                    // before any error reaches the user, on both the normal and the exception
                    // path.
                    using (var _ = _cursorService.ShowWaitCursor())
                    {
                        error = await TryPopulateDocumentsAsync();
                    }
                    if (!string.IsNullOrEmpty(error))
                    {
                        OnErrorLoadingDocuments(error);
                    }
                }
                catch (Exception ex)
                {
                    // FolderIdUnknownException and SignServerException are logged with their
                    // details. Any other exception gets the generic message and is not logged
                    // here.
                    var errorMessage = Strings.LoadFileErrorMessage;
                    if (ex is FolderIdUnknownException)
                    {
                        _logger.Error().WithMessage($"Unknown folder Id: {_documentsSigningProvider.FolderId}").WithException(ex).Log();
                        errorMessage = Strings.FolderIdeUnknownMessage;
                    }
                    else if (ex is SignServerException signServerException)
                    {
                        _logger.Error().WithException(ex).WithMessage($"Error from server with code {signServerException.Code}").Log();
                    }

                    OnErrorLoadingDocuments(errorMessage);
                }
            }
        }

        /// <summary>
        /// Clears the list directly, which also makes CanMoveNext false through the
        /// CollectionChanged handler.
        /// </summary>
        internal override void Cancel()
        {
            Files.Clear();
            _documentsSigningProvider.TryRemoveTemporaryDocumentsAsync();
        }

        internal override Task<bool> IsValidAsync()
        {
            _logger.Info().WithMessage("validating DocumentsPageViewModel").Log();
            return base.IsValidAsync();
        }

        /// <summary>
        /// Returns an empty string on success or a user message on failure, and adds no documents
        /// at all when any check fails. The first signed-document directory found missing ends the
        /// method at once. After that, all documents with errors are reported together.
        /// </summary>
        public async Task<string> TryPopulateDocumentsAsync()
        {
            _logger.Info().WithMessage("Trying to populate documents").Log();
            // The request is keyed by the ApplicationCode from SignSettings and the provider's
            // current FolderId.
            IList<DocumentToSign> documentsToSign = await _signingCommunicationService.GetDocumentsToSignAsync(_settingsProvider.GetSettings<SignSettings>().ApplicationCode, _documentsSigningProvider.FolderId);

            foreach (var doc in documentsToSign)
            {
                // A blank or whitespace directory is skipped, because only a named output folder
                // must already exist.
                if (!string.IsNullOrWhiteSpace(doc.SignedDocumentLocalDirectory))
                {
                    ILocalFileSystemEntry localDir = await _fileSystemProvider.GetFolderAsync(doc.SignedDocumentLocalDirectory);
                    var exist = await localDir.ExistsAsync();
                    if (!exist)
                    {
                        return StringTemplate.Format(Strings.SignedDocumentFolderDoesNotExist, new { path = doc.SignedDocumentLocalDirectory });
                    }
                }
            }

            var erroneousDocuments = documentsToSign.Where(doc => doc.Error != DocumentError.None).ToList();

            if (erroneousDocuments.Any())
            {
                // The seed ends in a line break and each entry starts with one, so a blank line
                // follows the header. For example, two failing files a.pdf (FileNotFound) and
                // b.doc (NotSupported) give the header, an empty line, then "a.pdf : " plus the
                // not-found text, then "b.doc : " plus the not-supported text.
                return erroneousDocuments.Aggregate(Strings.LoadFileErrorMessage + "\r\n", (current, errDoc) => current + "\r\n" + errDoc.FilePath + " : " + GetDocumentErrorMessage(errDoc.Error));
            }

            // This point is reached only when no document has an error, so this filter passes
            // every document through.
            foreach (DocumentToSign documentToSign in documentsToSign.Where(doc => doc.Error == DocumentError.None))
            {
                _documentsSigningProvider.AddDocumentToSign(documentToSign);
            }

            _logger.Info().WithMessage("Has finished to populate documents").Log();

            return string.Empty;
        }

        /// <summary>
        /// Turns a DocumentError into its localized text. Any value not listed, None included, gets
        /// the unknown-error text.
        /// </summary>
        private string GetDocumentErrorMessage(DocumentError error)
        {
            switch (error)
            {
                case DocumentError.FileNotFound:
                    return Strings.FileNotFound;
                case DocumentError.UnauthorizedAccess:
                    return Strings.FileUnauthorizedAccess;
                case DocumentError.NotSupported:
                    return Strings.FileNotSupported;
                default:
                    return Strings.FileUnknownError;
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so callers can show a dialog. Any failure, either in
        /// finding the associated program or in starting it, is logged with its exception.
        /// </summary>
        private bool TryOpenFile(string fileName)
        {
            try
            {
                var findAssociatedExecutableResult = _launcher.FindAssociatedExecutable(fileName);

                // Wrapping the path in quotes keeps a path with spaces as a single argument.
                var arguments = "\"" + fileName + "\"";

                _launcher.Run(findAssociatedExecutableResult.ExecutablePath, arguments);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error().WithMessage("Echec de l'ouverture du fichier").WithException(ex).Log();
            }

            return false;
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand BrowseCommand => _browseCommand ?? (_browseCommand = new DelegateCommand(BrowseAction));
        private ICommand _browseCommand;
        private void BrowseAction()
        {
            // The false argument is passed to ShowOpenDialog; the result is treated as a
            // collection of paths that may be empty.
            IReadOnlyCollection<string> path = _fileSelectionProvider.ShowOpenDialog(false);

            if (path.Count > 0)
            {
                // Paths the provider already holds are skipped, so choosing a file twice does not
                // add a second entry.
                foreach (var filePath in path.Where(filePath => !_documentsSigningProvider.ExistDocument(filePath)))
                {
                    _documentsSigningProvider.AddDocumentToSign(filePath);
                }
            }
        }

        public ICommand RemoveFileCommand => _removeFileCommand ?? (_removeFileCommand = new DelegateCommand<FileViewModel>(RemoveFileAction));
        private ICommand _removeFileCommand;
        private void RemoveFileAction(FileViewModel fileViewModel)
        {
            // Removes the file from the provider first, then from the list, which also
            // re-evaluates CanMoveNext.
            _documentsSigningProvider.RemoveDocument(fileViewModel.FilePath);
            Files.Remove(fileViewModel);
        }

        public ICommand ShowFileCommand => _showFileCommand ?? (_showFileCommand = new DelegateCommand<FileViewModel>(ShowFileAction));
        private ICommand _showFileCommand;
        private void ShowFileAction(FileViewModel fileViewModel)
        {
            var filePath = fileViewModel.FilePath;

            // Checking existence first gives a missing file its own message, apart from the
            // message shown when opening fails.
            if (!File.Exists(filePath))
            {
                _dialogService.ShowMessage(string.Format(Strings.DocumentsPageFileNotFoundError, filePath), DisplayName,
                    MessageDialogType.Error, MessageDialogButton.OK);
                return;
            }

            if (!TryOpenFile(filePath))
            {
                _dialogService.ShowMessage(string.Format(Strings.DocumentsPageFileOpenError, filePath), DisplayName,
                    MessageDialogType.Error, MessageDialogButton.OK);
            }
        }


        /// <summary>
        /// Virtual so that a derived class can change how load errors are reported.
        /// </summary>
        protected virtual void OnErrorLoadingDocuments(string errorMessage)
        {
            ErrorLoadingDocuments?.Invoke(this, errorMessage);
        }

    }
}
