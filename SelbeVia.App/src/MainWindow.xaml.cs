using ZenvoTro.CommonUI;

namespace SelbeVia.App
{
    /// <summary>
    /// The wizard's window; its data context is the <see cref="SelbeVia.ViewModels.MainWindowViewModel"/>.
    /// </summary>
    public partial class MainWindow : AppWindowBase
    {
        /// <summary>
        /// App.OnStartup sets the data context after construction.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
