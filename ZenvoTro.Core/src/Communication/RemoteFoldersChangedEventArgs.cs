/*
 * Event data carrying a read-only list of folder changes, each a tag and an item id, supplied at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Communication
{
    public class RemoteFoldersChangedEventArgs : EventArgs
    {
        private readonly IReadOnlyList<FolderChange> _changes;

        public RemoteFoldersChangedEventArgs(IReadOnlyList<FolderChange> changes)
        {
            _changes = changes;
        }

        public IReadOnlyList<FolderChange> Changes => _changes;
    }
}
