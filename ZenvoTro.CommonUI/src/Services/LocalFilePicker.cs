/*
 * Picks one or several local files with the Win32 open-file dialog and turns the chosen paths into
 * file-system entries. The dialog is shown modally and is limited to names that exist. Each chosen
 * path is resolved through FileSystemProvider, which is injected as a property and must be set
 * before either method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZenvoTro.Core;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Localization;
using ZenvoTro.Mvvm;
using ZenvoTro.Util;
using Strings = ZenvoTro.Localization.Strings;

namespace ZenvoTro.CommonUI.Services
{
    public class LocalFilePicker : IFilePicker<ILocalFileSystemEntry>
    {
        [Unity.Dependency]
        public IFileSystemProvider FileSystemProvider { get; set; }

        /// <summary>
        /// Uses the filter format "description|pattern"; *.* matches every file.
        /// </summary>
        private static string AllFilesFilter => $"{Strings.AllFilesFilterDescription}|*.*";

        public async Task<ILocalFileSystemEntry> PickFileAsync(FilePickerOptions options = null)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = false,
                ValidateNames = true,
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = options?.Filter ?? AllFilesFilter,
                InitialDirectory = options?.InitialDirectory,
                FileName = options?.FileName,
            };

            // ShowDialog blocks until the dialog is closed, and it returns null or false when the
            // user cancels.
            bool? result = dlg.ShowDialog();

            if (result != true)
            {
                // Cancelling the single-file pick returns null rather than throwing.
                return null;
            }

            return await FileSystemProvider.GetFileAsync(dlg.FileName);
        }

        public async Task<IEnumerable<ILocalFileSystemEntry>> PickFilesAsync(FilePickerOptions options = null)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = true,
                ValidateNames = true,
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = options?.Filter ?? AllFilesFilter,
                InitialDirectory = options?.InitialDirectory
            };

            bool? result = dlg.ShowDialog();

            if (result != true)
            {
                // Cancelling the multi-file pick returns an empty sequence, never null.
                return Enumerable.Empty<ILocalFileSystemEntry>();
            }

            List<ILocalFileSystemEntry> fileSystemEntries = new List<ILocalFileSystemEntry>();

            // Paths are resolved one at a time in dialog order. If any lookup fails, the exception
            // propagates and the entries already resolved are lost.
            foreach (string file in dlg.FileNames)
            {
                fileSystemEntries.Add(await FileSystemProvider.GetFileAsync(file));
            }

            return fileSystemEntries;
        }
    }
}
