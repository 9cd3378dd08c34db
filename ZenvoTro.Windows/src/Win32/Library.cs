/*
 * Holds one shell library: its name, its backing file and the folders it contains, with
 * DisplayName falling back to Name when no display name was given. All values are set in the
 * constructor and never changed.
 */
using System.Collections.Generic;
using ZenvoTro.Core;
using ZenvoTro.Core.FileSystem;
using Microsoft.WindowsAPICodePack.Shell;

namespace ZenvoTro.Windows.Win32
{
    public class Library : ILibrary
    {
        private readonly List<ILocalFolder> _folders = new List<ILocalFolder>();
        private readonly string _displayName;
        public string DisplayName => _displayName ?? this.Name;

        public Library(string name, ILocalFile file, IEnumerable<ILocalFolder> children, string displayName = null)
        {
            this._file = file;
            this.Name = name;
            this._displayName = displayName;
            // The children are copied into a private list, so later changes to the given sequence
            // don't affect Folders.
            this._folders.AddRange(children);
        }

        public string Name { get; private set; }

        private readonly ILocalFile _file;

        public ILocalFile File => this._file;

        public IEnumerable<ILocalFolder> Folders => this._folders;
    }
}
