using System.Windows.Input;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A button of a dialog: a click runs <see cref="Command"/> and, when <see cref="DialogResult"/> is set, closes the dialog with it.
    /// </summary>
    public class DialogButton
    {
        public string Text { get; set; }

        /// <summary>
        /// Null keeps the dialog open after the click; true or false closes it with that result.
        /// </summary>
        public bool? DialogResult { get; set; }

        public bool IsDefault { get; set; }

        public bool IsCancel { get; set; }

        public ICommand Command { get; set; }
    }
}
