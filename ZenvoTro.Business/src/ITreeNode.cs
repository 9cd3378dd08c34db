namespace ZenvoTro.Business
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents a tree node.
    /// </summary>
    /// <typeparam name="T">Type of the node value</typeparam>
    public interface ITreeNode<T>
    {
        /// <summary>
        /// Text of the node.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Value of the node
        /// </summary>
        T Value { get; }

        /// <summary>
        /// Indicated whether the node is a leaf
        /// </summary>
        bool IsLeaf { get; }

        /// <summary>
        /// Parent Node
        /// </summary>
        ITreeNode<T> Parent { get; }

        /// <summary>
        /// True iff the node can be selected/validated
        /// </summary>
        bool IsValidSelection { get; }

        /// <summary>
        /// True iff the node can create sub nodes
        /// </summary>
        bool CanCreateSubNode { get; }

        /// <summary>
        /// Get all the items being child of the current node
        /// </summary>
        /// <param name="childrenType">the type of child to retrieve (folders, files, etc)</param>
        /// <returns>All the children of the current node</returns>
        Task<IEnumerable<ITreeNode<T>>> GetChildrenAsync(ChildrenType childrenType = ChildrenType.All);

        /// <summary>
        /// Create a sub node which will be child if the current node
        /// </summary>
        /// <param name="parameter">Parameters for sub node creation</param>
        /// <returns>The new created node.</returns>
        Task<ITreeNode<T>> CreateSubNodeAsync(SubNodeCreationParameter parameter = default);

        /// <summary>
        /// Indicates whether this node is a leaf, a non-leaf, or to be determined.
        /// </summary>
        /// <param name="childrenType">The kind children to consider: directory children or files.</param>
        /// <returns>
        /// <see langword="true"/> if this tree node is a leaf. <see langword="false"/> if
        /// this tree node is a non-leaf. <see langword="null"/> if this tree
        /// node needs to check children to tell if this is a leaf or a non-leaf.
        /// </returns>
        bool? HasChildren(ChildrenType childrenType = ChildrenType.All);
    }
}
