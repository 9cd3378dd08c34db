namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// The buttons a message dialog shows.
    /// </summary>
    public enum MessageDialogButton
    {
        OK,
        /// <summary>
        /// YesNo answers with Yes or No; OK answers with OK.
        /// </summary>
        YesNo
    }
}
