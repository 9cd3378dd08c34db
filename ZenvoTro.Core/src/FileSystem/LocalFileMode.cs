using System.IO;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// How a file is opened (the <see cref="FileMode"/> values).
    /// </summary>
    public enum LocalFileMode
    {
        /// <summary>
        /// Each member equals its FileMode value, so a plain cast gives the FileMode to open with.
        /// </summary>
        CreateNew = FileMode.CreateNew,
        Create = FileMode.Create,
        Open = FileMode.Open,
        OpenOrCreate = FileMode.OpenOrCreate,
        Truncate = FileMode.Truncate,
        Append = FileMode.Append,
    }

    /// <summary>
    /// The access a file is opened for (the <see cref="FileAccess"/> values).
    /// </summary>
    public enum LocalFileAccess
    {
        /// <summary>
        /// Members equal the FileAccess values and cast directly.
        /// </summary>
        Read = FileAccess.Read,
        Write = FileAccess.Write,
        ReadWrite = FileAccess.ReadWrite,
    }

    /// <summary>
    /// The access other openers keep on an opened file (the <see cref="FileShare"/> values).
    /// </summary>
    public enum LocalFileShare
    {
        /// <summary>
        /// Members equal the FileShare values and cast directly.
        /// </summary>
        None = FileShare.None,
        Read = FileShare.Read,
        Write = FileShare.Write,
        ReadWrite = FileShare.ReadWrite,
        Delete = FileShare.Delete,
    }
}
