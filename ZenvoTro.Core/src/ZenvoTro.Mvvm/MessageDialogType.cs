namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// The image a message dialog shows.
    /// </summary>
    public enum MessageDialogType
    {
        /// <summary>
        /// The default image of IDialogService.ShowMessage.
        /// </summary>
        Information,
        Warning,
        Error
    }
}
