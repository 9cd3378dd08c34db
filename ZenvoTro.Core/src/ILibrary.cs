/*
 * A library with its file, member folders, display name and name.
 */
using System.Collections.Generic;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core
{
    public interface ILibrary
    {
        ILocalFile File { get; }
        IEnumerable<ILocalFolder> Folders { get; }
        string DisplayName { get; }
        string Name { get; }
    }
}
