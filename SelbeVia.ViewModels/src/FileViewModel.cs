/*
 * Wraps one DocumentToSign for display. Its path and name are read from the wrapped document each
 * time they are accessed.
 */
using ZenvoTro.Mvvm;
using SelbeVia.Core.Business;

namespace SelbeVia.ViewModels
{
    public class FileViewModel : ViewModelBase
    {
        private readonly DocumentToSign _documentToSign;

        public FileViewModel(DocumentToSign documentToSign)
        {
            _documentToSign = documentToSign;
        }

        public string FilePath => _documentToSign.FilePath;
        public string FileName => _documentToSign.Name;
    }
}
