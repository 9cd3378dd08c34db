/*
 * Serves as the base for wizard pages: subclasses supply the display texts. Navigation hooks
 * (load, cancel, validate) default to logging and accepting. IsCurrentPage raises changes for
 * CanMoveNext and CanCancel, because subclasses may compute those properties from page state.
 */
using ZenvoTro.Core.Logging;
using ZenvoTro.Mvvm;
using SelbeVia.Core.Models;
using System.Threading.Tasks;

namespace SelbeVia.ViewModels
{
    public abstract class WizardPageViewModelBase : ViewModelBase
    {

        private bool _isCurrentPage;

        private ILogger _logger;

        private readonly IDocumentsSigningProvider _documentsSigningProvider;

        public abstract string DisplayName { get; }

        public abstract string IconName { get; }

        public abstract string Description { get; }

        public abstract string NextButtonText { get; }

        public WizardPageViewModelBase(IDocumentsSigningProvider documentsSigningProvider,ILoggerFactory loggerFactory)
        {
            _documentsSigningProvider = documentsSigningProvider;
            _logger = loggerFactory.CreateLogger<WizardPageViewModelBase>();
        }

        public bool IsCurrentPage
        {
            get => _isCurrentPage;
            set { Set(ref _isCurrentPage, value); OnPropertyChanged(nameof(CanMoveNext)); OnPropertyChanged(nameof(CanCancel)); }
        }

        /// <summary>
        /// HasFolderId is true if the DocumentsSigningProvider.FolderId is not empty
        /// </summary>
        public bool HasFolderId => !string.IsNullOrEmpty(_documentsSigningProvider.FolderId);

        public virtual bool CanMoveNext => true;

        public virtual bool CanCancel => true;

        /// <summary>
        /// The default only logs the page's display name; overrides can call it after their own
        /// work.
        /// </summary>
        internal virtual async Task LoadAsync()
        {
            _logger.Info(nameof(LoadAsync)).WithMessage($"Loading {DisplayName}").Log();
        }

        internal virtual void Cancel()
        {
        }

        /// <summary>
        /// Always accepts by default. A subclass can chain to it as its last step, so the result of
        /// this method then becomes that subclass's final result.
        /// </summary>
        internal virtual Task<bool> IsValidAsync()
        {
            _logger.Info("IsValidAsync").WithMessage($"Validating {DisplayName}").Log();
            return Task.FromResult(true);
        }

    }
}
