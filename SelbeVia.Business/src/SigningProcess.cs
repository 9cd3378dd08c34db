/*
 * Runs a signing session against a remote service. When no folder id is given, each document is
 * read from disk and base64-encoded. The documents are sent to create a collect, and each digest
 * the collect returns is signed locally with the certificate named by the thumbprint. The signed
 * digests are posted back, and the collect status is polled until it completes, fails or passes
 * the timeout; signed documents are then downloaded for every document that has a local directory.
 * SignAsync is the public entry: it reports progress steps, turns failures into a localized
 * message and, on cancellation, cancels the server-side collect whose id the _collect field
 * carries over from processing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;
using NString;
using SelbeVia.Business.Services;
using SelbeVia.Communication;
using SelbeVia.Core.Business;
using SelbeVia.Core.Exceptions;
using SelbeVia.Core.Settings;
using SelbeVia.Localization;
using ITimer = ZenvoTro.Core.ITimer;

namespace SelbeVia.Business
{
    public class SigningProcess : IDisposable
    {
        /// <summary>
        /// HResult values that IsOperationCancelled treats as a cancellation, so a
        /// CryptographicException carrying any of these ends the run as a cancel rather than an
        /// error.
        /// </summary>
        const int CancelledUserOperation = unchecked((int)0x8010006E);
        const int CancelledUserOperation2 = unchecked((int)0x800704C7);
        const int CancelledSystemOperation = unchecked((int)0x80100012);
        const int CancelledSCardOperation = unchecked((int)0x80100002);

        /// <summary>
        /// Polling limit in seconds, compared with the stopwatch started just after the signed
        /// digests are posted.
        /// </summary>
        const int _timerTimeout = 60;

        private readonly IAppInfoProvider _appInfoProvider;
        private readonly ILogger _logger;
        private readonly ISettingsProvider _settingsProvider;
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly ICertificatesService _certificatesService;
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly ISignatureProgressHelper _progressEventHelper;
        private readonly ITimer _timer;

        /// <summary>
        /// The collect created by the current run; set only once the server returned at least one
        /// signature request, and read by the cancel handler in SignAsync to cancel it on the
        /// server.
        /// </summary>
        private CollectInfo _collect;

        public SigningProcess(ILoggerFactory loggerFactory,
                            IAppInfoProvider appInfoProvider,
                            ISettingsProvider settingsProvider,
                            ISigningCommunicationService signingCommunicationService,
                            ICertificatesService certificatesService,
                            IFileSystemProvider fileSystemProvider,
                            ISignatureProgressHelper progressEventHelper,
                            ITimer timer)
        {
            _logger = loggerFactory.CreateLogger<SigningProcess>();
            _appInfoProvider = appInfoProvider;
            _settingsProvider = settingsProvider;
            _signingCommunicationService = signingCommunicationService;
            _certificatesService = certificatesService;
            _fileSystemProvider = fileSystemProvider;
            _progressEventHelper = progressEventHelper;
            _timer = timer;
        }

        /// <summary>
        /// Returns null when signing completes or is cancelled, and a localized error text for any
        /// other failure; exceptions never escape except from the logging and setup calls made
        /// before the try block.
        /// </summary>
        public async Task<string> SignAsync(string folderId, string userCertificateThumbprint, string userCertificatePublicKey, IList<DocumentToSign> documentsToSign, CancellationToken cancellationToken)
        {
            string errorMessage = null;

            _progressEventHelper.Initialize(documentsToSign.Count);
            // Cleared so that a cancellation before the new collect exists does not cancel the
            // collect left over from a previous run.
            _collect = null;

            _logger.Info("*******************************************").Log();
            _logger.Info($"Starting Signature ({_appInfoProvider.ProductName} v{_appInfoProvider.Version})").Log();
            // Logs only whether a folder id was supplied (True or False); the next line logs the
            // id itself.
            _logger.Info($"With folder Id: {folderId != null}").Log();
            _logger.Info($"Folder Id: {folderId}").Log();
            _logger.Info($"Files count: {documentsToSign.Count}").Log();

            try
            {
                try
                {
                    _progressEventHelper.RaiseNewStep(ProgressStep.Init);
                    await DoProcessingAsync(_progressEventHelper, cancellationToken, folderId, userCertificateThumbprint, userCertificatePublicKey, documentsToSign);
                    _progressEventHelper.RaiseNewStep(ProgressStep.Completed);
                }
                catch (OperationCanceledException)
                {
                    _logger.Warning(nameof(SignAsync)).WithMessage("The signature was cancelled by the user").Log();
                    var appSettings = _settingsProvider.GetSettings<SignSettings>();
                    // Failure to cancel the collect on the server is logged and swallowed, so the
                    // Cancel step is still raised and SignAsync still returns null.
                    try
                    {
                        if (_collect != null)
                            await _signingCommunicationService.CancelCollectAsync(appSettings.ApplicationCode, userCertificatePublicKey, _collect.Id);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(nameof(SignAsync)).WithException(ex).WithMessage("Signature cancelled failed").Log();
                    }
                    _progressEventHelper.RaiseNewStep(ProgressStep.Cancel);
                }
                catch (Exception ex)
                {
                    // Mapped before logging so the caller gets a user-facing text; the
                    // CryptographicException HResult is logged separately to help identify card or
                    // provider errors that are not in the cancellation list.
                    errorMessage = getErrorMessage(ex);
                    if (ex is CryptographicException exception)
                    {
                        _logger.Warning(nameof(SignAsync)).WithMessage($"HResult: {exception.HResult}").Log();
                    }
                    _progressEventHelper.RaiseNewStep(ProgressStep.CompletedWithError);
                    _logger.Error(nameof(SignAsync)).WithException(ex).WithMessage("Signature failed").Log();
                }
            }
            finally
            {
                // Runs after success, cancellation and error alike, so the progress helper is
                // disposed at the end of every run.
                _progressEventHelper.Dispose();
                _logger.Info("Stop Signature").Log();
                _logger.Info("*******************************************").Log();
            }
            return errorMessage;
        }

        /// <summary>
        /// Type patterns are tested top to bottom and the first match wins; anything unlisted,
        /// including the plain Exception thrown for an empty collect, falls through to the generic
        /// unknown-error text.
        /// </summary>
        private string getErrorMessage(Exception ex)
        {
            switch (ex)
            {
                case AccountException _:
                    return Strings.AccountUnknownMessage;

                case CertificateNotInStoreException _:
                    return Strings.CertificateNotInStore;

                case CollectUnknownException _:
                    return Strings.UnknownCollect;

                case DistinguishedNameUnknownException _:
                    return Strings.UnknownDistinguishedName;

                case FolderIdUnknownException _:
                    return Strings.UnknownFolderId;

                case LoadCertificateStoreException _:
                    return Strings.CertificateLoadingError;

                case UnknownApplicationCodeException _:
                    return Strings.UnknownApplicationCode;

                case UnsupportedDocumentKindException _:
                    return Strings.UnsupportedDocumentKind;

                case SignServerException _:
                    return Strings.InternalServerError;

                case SignedDocumentDownloadException _:
                    return Strings.SignedDocumentDownloadError;

                case ServerSideSignatureInErrorException _:
                    return Strings.CollectStatusErrorExceptionMessage;

                case ServerTimeOutException _:
                    return Strings.CollectStatusTimeOutExceptionMessage;

                case CallbackFailedException _:
                    return Strings.CallbackFailedExceptionMessage;

                default:
                    return ZenvoTro.Localization.Strings.UnknownErrorText;
            }
        }

        private static string GetDocumentDigest(byte[] bytes)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(bytes).ToHexString();
            }
        }

        /// <summary>
        /// Creates the collect, signs its digests one by one, posts them, polls for completion and
        /// downloads the results. Cancellation requests and PIN-entry cancellations both leave as
        /// OperationCanceledException.
        /// </summary>
        private async Task DoProcessingAsync(ISignatureProgressHelper progressHelper, CancellationToken ct, string folderId, string userCertificateThumbprint, string userCertificatePublicKey, IList<DocumentToSign> documentsToSign)
        {
            try
            {
                var appCode = _settingsProvider.GetSettings<SignSettings>().ApplicationCode;

                _logger.Info("Scan file get digest and content file").Log();

                var collect = await DoCollectAsync(documentsToSign, folderId, userCertificatePublicKey, appCode, ct);
                // An empty collect is rejected before _collect is set, so a later cancel never
                // targets it.
                if (collect.SignatureRequest.Count == 0)
                {
                    throw new Exception("No document in the collect");
                }
                _collect = collect;
                _logger.Info($"Create collect Ok - Collect Id: {collect.Id}").Log();

                ct.ThrowIfCancellationRequested();
                progressHelper.RaiseNewStep(ProgressStep.Signing);

                // 3. Sign Digest
                var digestsSigned = new List<DigestToSign>();
                // Digests are signed sequentially in the server's request order; each signing can
                // involve the certificate provider, and a failure stops the loop before anything
                // is posted.
                foreach (var signRequest in collect.SignatureRequest)
                {
                    await SignDocumentAsync(_progressEventHelper, ct, userCertificateThumbprint, signRequest, digestsSigned);
                }
                ct.ThrowIfCancellationRequested();

                _logger.Info("Sending signed digest").Log();

                // 4. Post Sign Data
                await _signingCommunicationService.SignCollectAsync(appCode, userCertificatePublicKey, digestsSigned, collect.Id, ct);
                progressHelper.RaiseNewStep(ProgressStep.Processing);
                ct.ThrowIfCancellationRequested();
                CollectStatusInfo info;

                // Timeout is measured from here, so time spent signing does not count against the
                // 60 seconds.
                var pollWatch = System.Diagnostics.Stopwatch.StartNew();
                while (true)
                {
                    // The delay comes before each status request, so the first check happens one
                    // delay after posting; the token also cancels the wait itself.
                    await Task.Delay(_timer.Delay, ct);
                    // Complete leaves the loop immediately; other statuses are examined below in
                    // order: failure, callback failure, then timeout.
                    if ((info = await _signingCommunicationService.GetCollectStatusAsync(appCode, userCertificatePublicKey, _collect.Id, ct)).Status == CollectStatus.Complete)
                    {
                        break;
                    }

                    if (info.Status == CollectStatus.Failed || info.Status == CollectStatus.GetSignedDocumentFailed)
                    {
                        progressHelper.RaiseNewStep(ProgressStep.CompletedWithError);
                        throw new ServerSideSignatureInErrorException();
                    }

                    if (info.Status == CollectStatus.CallbackFailed)
                    {
                        progressHelper.RaiseNewStep(ProgressStep.CompletedWithError);
                        throw new CallbackFailedException();
                    }

                    // Only checked after a non-final status, so a Complete or failure result on
                    // the last poll wins over the timeout. With a 5-second delay and fast
                    // requests, elapsed time first exceeds 60 seconds on about the twelfth or
                    // thirteenth poll, roughly 60 to 65 seconds after posting.
                    if (pollWatch.Elapsed.TotalSeconds > _timerTimeout)
                    {
                        _logger.Error(nameof(DoProcessingAsync)).WithMessage("Error Server signature success confirmation on timeout").Log();
                        progressHelper.RaiseNewStep(ProgressStep.CompletedWithError);
                        throw new ServerTimeOutException();
                    }
                }

                // 5. Download
                try
                {
                    // The collect contents are fetched once, and only if at least one document
                    // asked for a local copy.
                    if (documentsToSign.Where(d => !d.SignedDocumentLocalDirectory.IsNullOrEmpty()).Any())
                    {
                        progressHelper.RaiseNewStep(ProgressStep.Downloading);
                        var collectData = await _signingCommunicationService.GetCollectAsync(appCode, userCertificatePublicKey, collect.Id, ct);
                        foreach (var document in documentsToSign.Where(d => !d.SignedDocumentLocalDirectory.IsNullOrEmpty()))
                        {
                            // The signed file keeps the document's name and lands in its own
                            // target directory, overwriting through the file system provider.
                            var path = Path.Combine(document.SignedDocumentLocalDirectory, document.Name);

                            // Single throws when no document, or more than one, in the collect has
                            // this name; that surfaces as SignedDocumentDownloadException through
                            // the catch below.
                            var signedDocument = collectData.Documents.Single(d => d.Name == document.Name);
                            // The service returns signed content as base64, mirroring how
                            // DoCollectAsync encodes uploads.
                            var byteArray = Convert.FromBase64String(signedDocument.Content);
                            await (await _fileSystemProvider.GetFileAsync(path)).WriteAllBytesAsync(byteArray);
                            progressHelper.RaiseDownloadedDocument();
                            byteArray = null;
                        }
                        collectData = null;
                    }
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    _logger.Error(nameof(DoProcessingAsync)).WithMessage("error while downloading signed documents").WithException(ex).Log();
                    throw new SignedDocumentDownloadException(ex);
                }
            }
            catch (OperationCanceledException)
            {
                _logger.Info(nameof(DoProcessingAsync)).WithMessage("Operation canceled by the user").Log();
                throw;
            }
            catch (CryptographicException ex) when (IsOperationCancelled(ex.HResult))
            {
                _logger.Info(nameof(DoProcessingAsync)).WithMessage("Operation canceled by the user when entering the pin code").Log();
                throw new OperationCanceledException(ex.Message);
            }
        }

        /// <summary>
        /// Signs one request's digest with the certificate selected by thumbprint and appends the
        /// result to digestsSigned, which the caller posts once all requests are done.
        /// </summary>
        private async Task SignDocumentAsync(ISignatureProgressHelper progressHelper, CancellationToken ct, string userCertificateThumbprint, SignatureRequest signRequest, List<DigestToSign> digestsSigned)
        {
            ct.ThrowIfCancellationRequested();

            try
            {
                // Count plus one gives the 1-based position of the digest being signed, since each
                // success appends to the list.
                _logger.Info($"Sign the digest: {digestsSigned.Count + 1}").Log();
                var signedDigest = await _certificatesService.SignDigestAsync(signRequest.DigestToSign, userCertificateThumbprint, ct);
                progressHelper.RaiseNewStep(ProgressStep.Signing);

                // The signed digest is paired with the request's document id so the server can
                // match it; Kind is set to the fixed SignType.Unused value.
                var docDigestSigned = new DigestToSign
                {
                    Digest = signedDigest,
                    DocumentId = signRequest.DocumentId,
                    Kind = SignType.Unused
                };

                digestsSigned.Add(docDigestSigned);

                progressHelper.RaiseSignDocument();
            }
            catch (CryptographicException ex) when (IsOperationCancelled(ex.HResult))
            {
                throw new OperationCanceledException(ex.Message);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// With no folder id, each document's file is read and its Content set to base64, modifying
        /// the caller's objects; with a folder id the documents are sent without reading any file
        /// here.
        /// </summary>
        private async Task<CollectInfo> DoCollectAsync(IList<DocumentToSign> documentsToSign, string folderId, string userCertificatePublicKey, string appCode, CancellationToken ct)
        {
            foreach (var document in documentsToSign)
            {
                if (folderId == null)
                {
                    var byteArray = await (await _fileSystemProvider.GetFileAsync(document.FilePath)).ReadAllBytesAsync();
                    document.Content = Convert.ToBase64String(byteArray);
                }
            }

            _logger.Info("Create collect").Log();

            return await _signingCommunicationService.CreateCollectAsync(appCode, userCertificatePublicKey, folderId, documentsToSign, ct);
        }

        /// <summary>
        /// True only for the four listed HResult values; every other code is a real failure.
        /// </summary>
        private bool IsOperationCancelled(int hResult)
        {
            return hResult == CancelledUserOperation || hResult == CancelledUserOperation2 || hResult == CancelledSCardOperation || hResult == CancelledSystemOperation;
        }

        /// <summary>
        /// Holds nothing to release; the progress helper is disposed at the end of each SignAsync
        /// call.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
