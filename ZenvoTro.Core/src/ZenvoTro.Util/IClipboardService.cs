namespace ZenvoTro.Util
{
    /// <summary>
    /// Gives access to the system clipboard.
    /// </summary>
    public interface IClipboardService
    {
        /// <summary>
        /// Puts the text on the clipboard.
        /// </summary>
        void SetText(string text);
    }
}
