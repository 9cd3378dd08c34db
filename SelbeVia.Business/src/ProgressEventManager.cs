/*
 * Tracks a document-signing run as a percentage, a localized caption and the current step, and
 * notifies subscribers through OnProgressChanged. Callers set the total with Initialize, then
 * report steps with RaiseNewStep and per-document results with RaiseSignDocument or
 * RaiseDownloadedDocument. Each report recomputes the percentage and raises the event. Entering
 * Init starts a 100 ms repeating timer that keeps re-raising the event between reports, so
 * listeners can refresh elapsed time, until Dispose stops it.
 */
using System;
using System.Timers;
using ZenvoTro.Core;
using SelbeVia.Core.Business;
using SelbeVia.Localization;
using Timer = System.Timers.Timer;

namespace SelbeVia.Business
{
    public class ProgressEventManager : ISignatureProgressHelper, ISignatureProgressProvider
    {
        private readonly ITimeService _timeService;
        private DateTime _startDate;
        private Timer _timer;
        private int _signedDocumentCount;
        private int _downloadedDocumentCount;
        private int _totalDocumentCount;
        private int _progress;
        private ProgressStep _progressStep;
        private string _progressCaption;

        public event EventHandler OnProgressChanged;

        public int Progress => _progress;

        public ProgressStep ProgressStep => _progressStep;

        public string ProgressCaption => _progressCaption;

        public long ElapsedTime => (long)(_timeService.Now - _startDate).TotalSeconds;

        public ProgressEventManager(ITimeService timeService)
        {
            _timeService = timeService;
        }

        /// <summary>
        /// Must run with a nonzero total before any Signing step, because the Signing percentage
        /// divides by it.
        /// </summary>
        public void Initialize(int total)
        {
            _progress = 0;
            _totalDocumentCount = total;
            _startDate = _timeService.UtcNow;
        }

        /// <summary>
        /// The caption is built before the step is stored, so GetStepName still sees the previous
        /// step. An unknown step throws there and leaves all state unchanged.
        /// </summary>
        public void RaiseNewStep(ProgressStep newStep)
        {
            _progressCaption = GetStepName(newStep);
            _progressStep = newStep;
            ActualizeCaption();
        }

        /// <summary>
        /// Recomputes the percentage for the current step, not the caption, and always raises the
        /// event. Steps without a case, such as Downloading, keep the last percentage.
        /// </summary>
        private void ActualizeCaption()
        {
            switch (ProgressStep)
            {
                case ProgressStep.Signing:
                    // Signing spans 10 to 80 in integer math: with 1 of 4 signed, 70 * 1 / 4 is
                    // 17, giving 27.
                    _progress = 10 + (70 * _signedDocumentCount / _totalDocumentCount);
                    break;
                case ProgressStep.Init:
                    StartProcessing();
                    break;
                case ProgressStep.Cancel:
                    _progress = 0;
                    break;
                case ProgressStep.CompletedWithError:
                    _signedDocumentCount = 0;
                    _progress = 0;
                    break;
                case ProgressStep.Processing:
                    _progress = 90;
                    break;
                case ProgressStep.Completed:
                    _progress = 100;
                    break;
            }

            RaiseEvent();
        }

        /// <summary>
        /// Only the percentage moves here; the counted caption changes on the next RaiseNewStep.
        /// </summary>
        public void RaiseSignDocument()
        {
            _signedDocumentCount += 1;
            ActualizeCaption();
        }

        public void RaiseDownloadedDocument()
        {
            _downloadedDocumentCount += 1;
            ActualizeCaption();
        }

        /// <summary>
        /// Stops the repeating events; a second call finds the field null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_timer == null)
                return;

            _timer.Dispose();
            _timer = null;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so subscribers may run off
        /// the caller's thread.
        /// </summary>
        private void StartProcessing()
        {
            _progress = 10;
            _timer = new Timer(100)
            {
                AutoReset = true,
                Enabled = true,
            };
            _timer.Elapsed += (sender, e) => HandleTimer();
            _timer.Start();
        }

        private void HandleTimer()
        {
            RaiseEvent();
        }

        private string GetStepName(ProgressStep step)
        {
            string result;
            switch (step)
            {
                case ProgressStep.Init:
                    result = Strings.SignInitialize;
                    break;
                case ProgressStep.AccessToken:
                    result = Strings.SignatureAccessToken;
                    break;
                case ProgressStep.Signing:
                    // Shows the document now being signed: after 2 are signed, the first number is
                    // 3.
                    result = string.Format(Strings.SignInProgress, _signedDocumentCount + 1, _totalDocumentCount);
                    break;
                case ProgressStep.Downloading:
                    result = string.Format(Strings.SignDownloading, _downloadedDocumentCount + 1, _totalDocumentCount);
                    break;
                case ProgressStep.Cancel:
                    result = Strings.SignCanceled;
                    break;
                case ProgressStep.CompletedWithError:
                    result = Strings.SignCompletedWithError;
                    break;
                case ProgressStep.Completed:
                    result = Strings.SignCompleted;
                    break;
                case ProgressStep.Processing:
                    result = Strings.SignProcessing;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(step));
            }

            // Checks the stored previous step, so once Cancel was raised, every later step keeps
            // the canceled caption.
            if (ProgressStep == ProgressStep.Cancel)
                return Strings.SignCanceled;

            return result;
        }

        private void RaiseEvent()
        {
            // Subscriber exceptions are swallowed so a failing handler cannot break the signing
            // flow or the timer callback.
            try { OnProgressChanged?.Invoke(this, new EventArgs()); }
            catch (Exception) { /* ignored */ }
        }
    }
}
