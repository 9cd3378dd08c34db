/*
 * Implements the final wizard page, which starts the signing job as soon as it loads and mirrors
 * its progress into bindable properties. LoadAsync marks the job as running on the shared main
 * window view model and creates a cancellation token. It then awaits SignAsync and keeps the
 * returned text as ErrorCause. Progress events from the progress provider are copied into this
 * page's properties through the dispatcher. A terminal step clears the running flag, and so does
 * cancelling the token through Cancel.
 */
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;
using SelbeVia.Core.Business;
using SelbeVia.Core.Models;
using SelbeVia.Localization;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;

namespace SelbeVia.ViewModels
{
    public class SignaturePageViewModel : WizardPageViewModelBase
    {
        private readonly IDocumentsSigningProvider _documentsSigningProvider;
        private readonly IDispatcherService _dispatcherService;
        private MainWindowViewModel _mainWindowViewModel;
        private readonly IUnityContainer _container;
        private readonly ISignatureProgressProvider _signatureProgressProvider;
        /// <summary>
        /// A new source is created on each load; before the first load it is null, which is why
        /// Cancel uses a null-conditional call.
        /// </summary>
        private System.Threading.CancellationTokenSource _tokenSource;

        int _signProgressValue;
        string _signProgressText;
        ProgressStep _signProgressStep;
        long _elapsedTime;
        string _errorCause;

        public override string DisplayName => Strings.SignaturePageTitle;

        public override string IconName => "\ue9dc";

        public override string Description => Strings.SignaturePageDescription;

        public override string NextButtonText => Strings.MainWindowWizardFinishButtonText;

        public SignaturePageViewModel(IUnityContainer container, IDocumentsSigningProvider documentsSigningProvider, IDispatcherService dispatcherService, ILoggerFactory loggerFactory, ISignatureProgressProvider signatureProgressProvider) : base(documentsSigningProvider, loggerFactory)
        {
            _documentsSigningProvider = documentsSigningProvider;
            _dispatcherService = dispatcherService;
            _container = container;
            _signatureProgressProvider = signatureProgressProvider;
            // RaiseProgress is subscribed from construction onward, not only while a job runs.
            _signatureProgressProvider.OnProgressChanged += RaiseProgress;
        }

        internal override async Task LoadAsync()
        {
            _mainWindowViewModel = _container.Resolve<MainWindowViewModel>();

            // This must follow the Resolve call, because SetJobProgress writes to the resolved
            // main window view model.
            SetJobProgress(true);
            _tokenSource = new System.Threading.CancellationTokenSource();
            // Cancelling clears the running flag immediately, without waiting for the provider to
            // report the Cancel step.
            _tokenSource.Token.Register(CancelProgress);
            // LoadAsync does not finish until signing finishes; the base loading log entry is
            // written only after that.
            ErrorCause = await _documentsSigningProvider.SignAsync(_tokenSource.Token);

            await base.LoadAsync();
        }

        internal override void Cancel()
        {
            _tokenSource?.Cancel();
        }

        /// <summary>
        /// The Cancel button is enabled only while the job runs; SetJobProgress raises this
        /// property's change whenever the flag changes.
        /// </summary>
        public override bool CanCancel => JobInProgress;

        private void CancelProgress()
        {
            SetJobProgress(false);
        }


        private void RaiseProgress(object sender, EventArgs e)
        {
            // All four values are copied inside the dispatcher callback, so bound properties
            // change on the dispatcher's thread.
            _dispatcherService.Invoke(new Action(() =>
            {
                SignProgressValue = _signatureProgressProvider.Progress;
                SignProgressText = _signatureProgressProvider.ProgressCaption;
                ElapsedTime = _signatureProgressProvider.ElapsedTime;
                SignProgressStep = _signatureProgressProvider.ProgressStep;

                // Completed, CompletedWithError and Cancel are the steps that end the job.
                if (_signatureProgressProvider.ProgressStep == ProgressStep.Completed
                    || _signatureProgressProvider.ProgressStep == ProgressStep.CompletedWithError
                    || _signatureProgressProvider.ProgressStep == ProgressStep.Cancel)
                {
                    SetJobProgress(false);
                }

                // These three properties are derived from SignProgressStep and have no setters, so
                // their changes are raised explicitly.
                OnPropertyChanged(nameof(IsSignatureCompleted));
                OnPropertyChanged(nameof(IsSignatureInError));
                OnPropertyChanged(nameof(IsSignatureInProgress));
            }));
        }

        private void SetJobProgress(bool isJobInProgress)
        {
            // The flag lives on the shared main window view model; this page raises changes for
            // its own JobInProgress and CanCancel wrappers.
            _mainWindowViewModel.JobInProgress = isJobInProgress;
            OnPropertyChanged(nameof(JobInProgress));
            OnPropertyChanged(nameof(CanCancel));
        }

        public int SignProgressValue
        {
            get => _signProgressValue;
            set => Set(ref _signProgressValue, value);
        }

        public string SignProgressText
        {
            get => _signProgressText;
            set => Set(ref _signProgressText, value);
        }

        public ProgressStep SignProgressStep
        {
            get => _signProgressStep;
            set => Set(ref _signProgressStep, value);
        }

        public bool IsSignatureCompleted => SignProgressStep == ProgressStep.Completed;

        /// <summary>
        /// A cancelled job counts as an error, just like one completed with an error.
        /// </summary>
        public bool IsSignatureInError => SignProgressStep == ProgressStep.CompletedWithError || SignProgressStep == ProgressStep.Cancel;

        /// <summary>
        /// Any step other than the three terminal ones counts as in progress.
        /// </summary>
        public bool IsSignatureInProgress => !IsSignatureInError && !IsSignatureCompleted;

        public long ElapsedTime
        {
            get => _elapsedTime;
            set => Set(ref _elapsedTime, value);
        }

        public string ErrorCause
        {
            get => _errorCause;
            set => Set(ref _errorCause, value);
        }

        public bool JobInProgress
        {
            get => _mainWindowViewModel.JobInProgress;
        }

        public ICommand _openSignFolderCommand;
    }
}
