using System;
using System.IO;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// The attributes of a file system entry (the <see cref="FileAttributes"/> values).
    /// </summary>
    [Flags]
    public enum LocalFileAttributes
    {
        None = 0,
        /// <summary>
        /// Each member equals its FileAttributes flag, so values cast directly to and from
        /// FileAttributes.
        /// </summary>
        ReadOnly = FileAttributes.ReadOnly,
        Hidden = FileAttributes.Hidden,
        System = FileAttributes.System,
        Directory = FileAttributes.Directory,
        Archive = FileAttributes.Archive,
        Normal = FileAttributes.Normal,
        Temporary = FileAttributes.Temporary,
        ReparsePoint = FileAttributes.ReparsePoint,
    }
}
