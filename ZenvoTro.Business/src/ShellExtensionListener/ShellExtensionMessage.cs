namespace ZenvoTro.Business.ShellExtensionListener
{
    /// <summary>
    /// A request of the shell extension: the item whose display must be refreshed.
    /// </summary>
    public class ShellExtensionMessage
    {
        public string Path { get; set; }

        /// <summary>
        /// Whether the children of Path must be refreshed too.
        /// </summary>
        public bool Recursive { get; set; }
    }
}
