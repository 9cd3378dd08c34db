using System.IO;

namespace ZenvoTro.Util.IO
{
    /// <summary>
    /// Path operations.
    /// </summary>
    public static class PathHelper
    {
        public static string Combine(params string[] paths) => Path.Combine(paths);

        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public static string GetFileName(string path) => Path.GetFileName(path);

        public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        public static string GetExtension(string path) => Path.GetExtension(path);

        /// <summary>
        /// Gets the extension (with its dot) of a name, whatever characters it holds; an empty string when it has none.
        /// </summary>
        public static string UncheckedGetExtension(string name)
        {
            if (name == null)
            {
                return null;
            }

            int dot = name.LastIndexOf('.');
            int separator = name.LastIndexOfAny(new[] { '/', '\\' });
            // The dot must follow the last separator and not end the name: "a.tar.gz" gives ".gz",
            // "dir.x/file" and "a." give "", ".gitignore" gives ".gitignore".
            return dot > separator && dot < name.Length - 1 ? name.Substring(dot) : string.Empty;
        }
    }
}
