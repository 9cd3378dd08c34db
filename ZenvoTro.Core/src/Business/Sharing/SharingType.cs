namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Type of a share
    /// </summary>
    public enum SharingType
    {
        /// <summary>
        /// Classic is 0; values run in sequence and are not flags.
        /// </summary>
        Classic,
        ViewOnly,
        DropBox,
        Collaborative,
        MultiLink
    }
}
