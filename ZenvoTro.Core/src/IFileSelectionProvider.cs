/*
 * File dialogs: open for files or folders, open with folder-picker and multi-select switches, and
 * save returning one path.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core
{
    public interface IFileSelectionProvider
    {
        IReadOnlyCollection<string> ShowOpenFilesOrFoldersDialog();
        IReadOnlyCollection<string> ShowOpenDialog(bool isFolderPicker = false, bool multiSelect = false);
        string ShowSaveDialog(bool isFolderPicker = false, string initialFileName = null);
    }
}
