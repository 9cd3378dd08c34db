using System;

namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Permissions in sharing
    /// </summary>
    [Flags]
    public enum SharePermissions
    {
        /// <summary>
        /// Write, Modify and Delete each add a different capability; combine with Read, e.g. Read |
        /// Write is 3.
        /// </summary>
        None = 0,
        Write = 1, // Add files but not modify or delete files
        Read = 2,
        Modify = 4, // Add and modify files but not delete files
        Delete = 8, // Add and delete files but not modify files
        Share = 16,
    }
}
