namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Settings to apply to replace mode
    /// </summary>
    public enum ShareReplaceMode
    {
        /// <summary>
        /// None is 0, so an unset replace mode reads as None.
        /// </summary>
        None,
        UseRemote,
        ReplaceRemote,
        Rename,
    }
}
