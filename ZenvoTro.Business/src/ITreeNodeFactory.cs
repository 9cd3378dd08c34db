namespace ZenvoTro.Business {
    /// <summary>
    /// Factory being able to create <see cref="ITreeNode{T}" />.
    /// </summary>
    public interface ITreeNodeFactory<T> {
        /// <summary>
        /// Creates a <see cref="ITreeNode{T}" /> from a given value.
        /// </summary>
        /// <param name="value">Value to wrap.</param>
        /// <param name="parent">Parent of the node.</param>
        /// <param name="isValidSelection">True when user can select this node, false otherwise.</param>
        /// <param name="canAccessHasChildren">True if user can access has children property, false otherwise.</param>
        ITreeNode<T> Create(T value, ITreeNode<T> parent, bool isValidSelection, bool canAccessHasChildren);

    }
}
