namespace ZenvoTro.Communication
{
    /// <summary>
    /// Puts the postfiles API context in front of the relative URLs that API returns.
    /// </summary>
    public interface IPostFilesRelativeUrlFixer
    {
        /// <summary>
        /// For example, a relative "/files/1" gets the postfiles context prefix in front of it.
        /// </summary>
        string FixPostFilesRelativeUrl(string postFilesRelativeUrl);
    }
}
