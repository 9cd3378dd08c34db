namespace ZenvoTro.Business
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Source which gets the roots of a folder tree.
    /// </summary>
    /// <typeparam name="T">Type of the items</typeparam>
    public interface ITreeBrowserItemSource<T>
    {
        /// <summary>
        /// Gets all the roots of the tree
        /// </summary>
        /// <param name="token">To cancel a potential long operation</param>
        /// <returns>An awaitable <see cref="IEnumerable{ITreeNode}" /></returns>
        Task<IEnumerable<ITreeNode<T>>> GetRootsAsync(CancellationToken token = new CancellationToken());
    }
}
