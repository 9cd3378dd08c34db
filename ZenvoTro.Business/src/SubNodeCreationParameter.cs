namespace ZenvoTro.Business
{
    /// <summary>
    /// Parameters for the creation of a sub node (see <see cref="ITreeNode{T}.CreateSubNodeAsync"/>).
    /// </summary>
    public struct SubNodeCreationParameter
    {
    }
}
