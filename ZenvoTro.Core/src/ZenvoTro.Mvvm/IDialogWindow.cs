namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// A window showing a dialog view model, either modal or not.
    /// </summary>
    public interface IDialogWindow : IWindow
    {
        /// <summary>
        /// True when the window is shown as a modal dialog, so that its result closes it.
        /// </summary>
        bool IsShownAsDialog { get; set; }

        /// <summary>
        /// Returns the result the window closed with, once it has closed.
        /// </summary>
        bool? ShowDialog();
    }
}
