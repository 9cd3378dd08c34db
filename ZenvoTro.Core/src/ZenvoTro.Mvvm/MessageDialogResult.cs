namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// The button a message dialog was closed with.
    /// </summary>
    public enum MessageDialogResult
    {
        /// <summary>
        /// Also the default of both defaultResult and cancelResult in ShowMessage.
        /// </summary>
        OK,
        Yes,
        No
    }
}
