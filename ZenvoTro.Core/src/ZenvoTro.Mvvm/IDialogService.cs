namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Shows messages and dialogs to the user.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows a message and waits until the user closes it.
        /// </summary>
        /// <param name="message">The text shown.</param>
        /// <param name="title">The title of the window.</param>
        /// <param name="image">The image shown beside the text.</param>
        /// <param name="button">The buttons shown.</param>
        /// <param name="defaultResult">The result of the default button.</param>
        /// <param name="cancelResult">The result when the user cancels or closes the window.</param>
        /// <returns>The result of the button the user chose.</returns>
        MessageDialogResult ShowMessage(string message, string title = null, MessageDialogType image = MessageDialogType.Information,
            MessageDialogButton button = MessageDialogButton.OK, MessageDialogResult defaultResult = MessageDialogResult.OK,
            MessageDialogResult cancelResult = MessageDialogResult.OK);

        /// <summary>
        /// Shows the view model in a modal dialog window and waits until it closes.
        /// </summary>
        /// <param name="viewModel">The view model shown.</param>
        /// <param name="lazyLoad">True to load the dialog's content only once its window is shown.</param>
        /// <returns>The result the dialog closed with.</returns>
        bool? ShowDialog(DialogViewModelBase viewModel, bool lazyLoad = false);
    }
}
