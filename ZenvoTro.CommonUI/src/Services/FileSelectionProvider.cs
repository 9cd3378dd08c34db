using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ZenvoTro.Core;

namespace ZenvoTro.CommonUI.Services
{
    /// <summary>
    /// Lets the user choose files and folders with the system's open and save dialogs.
    /// </summary>
    public class FileSelectionProvider : IFileSelectionProvider
    {
        // The name proposed by the files dialog: opening it picks the folder shown.
        private const string FolderSelectionName = "Folder Selection";

        /// <summary>
        /// Lets the user pick files, or the folder the dialog shows; empty when the user cancels.
        /// </summary>
        public IReadOnlyCollection<string> ShowOpenFilesOrFoldersDialog()
        {
            // ValidateNames and CheckFileExists are off so the dialog accepts the proposed name
            // even though no such file exists. Confirming without picking a file returns the shown
            // folder with that name appended.
            var dialog = new OpenFileDialog { Multiselect = true, ValidateNames = false, CheckFileExists = false, FileName = FolderSelectionName };
            if (dialog.ShowDialog() != true)
            {
                return Array.Empty<string>();
            }
            // A returned path whose last part is the proposed name becomes its folder, so
            // "C:\Docs\Folder Selection" becomes "C:\Docs". Real file paths pass through
            // unchanged.
            return dialog.FileNames.Select(name => Path.GetFileName(name) == FolderSelectionName ? Path.GetDirectoryName(name) : name).ToList();
        }

        /// <summary>
        /// Lets the user pick files or folders; empty when the user cancels.
        /// </summary>
        public IReadOnlyCollection<string> ShowOpenDialog(bool isFolderPicker = false, bool multiSelect = false)
        {
            if (isFolderPicker)
            {
                var folderDialog = new OpenFolderDialog { Multiselect = multiSelect };
                return folderDialog.ShowDialog() == true ? folderDialog.FolderNames : Array.Empty<string>();
            }

            var fileDialog = new OpenFileDialog { Multiselect = multiSelect };
            return fileDialog.ShowDialog() == true ? fileDialog.FileNames : Array.Empty<string>();
        }

        /// <summary>
        /// Lets the user choose where to save a file, or pick a folder; null when the user cancels.
        /// </summary>
        public string ShowSaveDialog(bool isFolderPicker = false, string initialFileName = null)
        {
            if (isFolderPicker)
            {
                // Here initialFileName is the folder the picker starts in, not a file name.
                var folderDialog = new OpenFolderDialog { FolderName = initialFileName };
                return folderDialog.ShowDialog() == true ? folderDialog.FolderName : null;
            }

            var fileDialog = new SaveFileDialog { FileName = initialFileName };
            return fileDialog.ShowDialog() == true ? fileDialog.FileName : null;
        }
    }
}
