namespace ZenvoTro.Core
{
    /// <summary>
    /// The result of looking up the executable that opens a document.
    /// </summary>
    public class FindAssociatedExecutableResult
    {
        /// <summary>
        /// Nothing here checks that a path is given when success is true; callers keep the two
        /// values consistent.
        /// </summary>
        public FindAssociatedExecutableResult(string executablePath, bool success)
        {
            ExecutablePath = executablePath;
            Success = success;
        }

        /// <summary>
        /// Gets the executable path, or <c>null</c> when none was found.
        /// </summary>
        public string ExecutablePath { get; }

        /// <summary>
        /// Gets whether an executable was found.
        /// </summary>
        public bool Success { get; }
    }
}
