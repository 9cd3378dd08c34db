namespace ZenvoTro.Core.Hash
{
    /// <summary>
    /// Computes a hash of a URL that can be used as a file name.
    /// </summary>
    public interface IUrlHashProvider
    {
        /// <summary>
        /// Equal URLs give equal hashes, so the hash can name a file for the URL.
        /// </summary>
        string ComputeHash(string url);
    }
}
