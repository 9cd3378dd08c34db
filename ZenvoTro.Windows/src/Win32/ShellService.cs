/*
 * Connects the app to the Windows shell: folder icons and tooltips through desktop.ini, shortcuts
 * in the favorites known folder, and the Run registry key for launch at startup. Customizing a
 * folder marks it as a system folder and rewrites desktop.ini; uncustomizing clears that flag and
 * deletes the file. Startup entries are named after the product name from IAppInfoProvider. The
 * per-user setting is read and written in the current user hive, while the all-users flag is only
 * read, from both machine views.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using ZenvoTro.Core;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.IO;

namespace ZenvoTro.Windows.Win32
{
    public class ShellService : IShellService
    {
        private readonly IFileSystemProvider _fileSystem;
        private readonly IAppInfoProvider _appInfoProvider;

        private static readonly ILogger Log = Logger.ForType<ShellService>();
        /// <summary>
        /// Values under this subkey list programs started at logon, and their names are compared
        /// with the product name.
        /// </summary>
        private const string RunRegKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public ShellService(IFileSystemProvider fileSystem, IAppInfoProvider appInfoProvider)
        {
            _fileSystem = fileSystem;
            _appInfoProvider = appInfoProvider;
        }

        public async Task CustomizeFolderAsync(string path, string iconFilePath, int iconIndex, string infoTip)
        {
            Interop.MakeSystemFolder(path);

            // update the desktop.ini
            string desktopIniPath = PathHelper.Combine(path, "desktop.ini");
            ILocalFile file = await _fileSystem.GetFileAsync(desktopIniPath);
            if (await file.ExistsAsync())
            {
                // Hidden and System are cleared first so the save below can overwrite the existing
                // file; they are set again afterwards.
                file.Attributes &= ~(LocalFileAttributes.Hidden | LocalFileAttributes.System);
            }
            
            // IconFile, IconIndex and InfoTip go under [.ShellClassInfo], the section the shell
            // reads for folder icons and tooltips.
            var iniFile = new IniFile
            {
                [".ShellClassInfo", "IconFile"] = iconFilePath,
                [".ShellClassInfo", "IconIndex"] = iconIndex.ToString(),
                [".ShellClassInfo", "InfoTip"] = infoTip
            };

            iniFile.Save(desktopIniPath);
            // Assigns both flags outright rather than OR-ing them, so any other attributes the
            // file had are dropped.
            file.Attributes = LocalFileAttributes.Hidden | LocalFileAttributes.System;
        }

        public async Task UncustomizeFolderAsync(string path)
        {
            Interop.UnmakeSystemFolder(path);

            // update the desktop.ini
            string desktopIniPath = PathHelper.Combine(path, "desktop.ini");
            ILocalFile file = await _fileSystem.GetFileAsync(desktopIniPath);
            if (await file.ExistsAsync())
            {
                await file.DeleteAsync();
            }
        }
        
        public void CreateShortcutInFavorites(string target, string iconFilePath, int iconIndex)
        {
            // The shortcut is named after the target's file name plus .lnk; for example, target
            // C:\Data\Reports gives Reports.lnk in the favorites folder.
            string shortCutPath = GetFavoriteShortcutPath(PathHelper.GetFileName(target));

            if (shortCutPath == null)
            {
                // Does nothing, silently, when the favorites folder cannot be resolved.
                return;
            }

            using (var shellLink = new ShellLink { Target = target, IconPath = iconFilePath, IconIndex = iconIndex })
            {
                shellLink.Save(shortCutPath);
            }
        }

        private static string GetFavoriteShortcutPath(string shortCutName)
        {
            // Resolves the known folder by its fixed GUID; null means it could not be resolved.
            string favoritesDir = Interop.GetKnownFolderPath(new Guid("{BFB9D5E0-C6A9-404C-B2B2-AE6DB6AF4968}"));

            if (favoritesDir == null)
            {
                return null;
            }

            return PathHelper.Combine(favoritesDir, shortCutName + ".lnk");
        }

        public async Task DeleteShortcutInFavoritesAsync(string target)
        {
            string shortCutPath = GetFavoriteShortcutPath(PathHelper.GetFileName(target));

            // Uses the same naming rule as CreateShortcutInFavorites, so it targets the shortcut
            // made there.
            await (await _fileSystem.GetFileAsync(shortCutPath)).DeleteAsync();
        }

        private bool GetLaunchOnStartupValue(RegistryHive hive, RegistryView view)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(RunRegKeyPath))
                {
                    if (key != null)
                    {
                        // True when any value name equals the product name, ignoring case; the
                        // value's data is not checked.
                        return key.GetValueNames().Contains(_appInfoProvider.ProductName, StringComparer.CurrentCultureIgnoreCase);
                    }
                }
            }
            catch (Exception e)
            {
                // Read failures are logged and treated as not registered.
                Log.Error()
                   .WithException(e)
                   .WithMessage("Could not access/read to key {0} in hive {1} and view {2}", RunRegKeyPath, hive, view)
                   .Log();
            }

            return false;
        }

        public bool AllUsersLaunchOnStartUp
        {
            get
            {
                // Both the 32- and 64-bit machine views are checked, and the second is read only
                // when the first gives false.
                return GetLaunchOnStartupValue(RegistryHive.LocalMachine, RegistryView.Registry32)
                    || GetLaunchOnStartupValue(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
        }

        public bool LaunchOnStartUp
        {
            get { return GetLaunchOnStartupValue(RegistryHive.CurrentUser, RegistryView.Default); }
            set
            {
                try
                {
                    // Opened writable. The key is created only when enabling, so disabling never
                    // creates it.
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(RunRegKeyPath, true);

                    if (key == null && value)
                    {
                        key = Registry.CurrentUser.CreateSubKey(RunRegKeyPath);
                    }

                    if (key == null)
                    {
                        // Disabling with no Run key leaves nothing to remove.
                        return;
                    }

                    using (key)
                    {
                        if (value)
                        {
                            // Stores the executable path under the product name, overwriting any
                            // existing entry of that name.
                            key.SetValue(_appInfoProvider.ProductName, _appInfoProvider.GetExecutablePath());
                        }
                        else
                        {
                            // Passing false stops DeleteValue from throwing when the value is
                            // already absent.
                            key.DeleteValue(_appInfoProvider.ProductName, false);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error()
                        .WithException(e)
                        .WithMessage("Could not access/write to key {0} in registry", RunRegKeyPath)
                        .Log();
                }
            }
        }
    }
}
