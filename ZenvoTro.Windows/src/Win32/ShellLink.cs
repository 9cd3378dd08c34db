/*
 * Writes a .lnk shortcut through the shell's link COM object, which is created together with the
 * ShellLink. Target, IconPath and IconIndex are only held in properties until Save copies them
 * into that object and persists it through its IPersistFile interface, overwriting the file.
 * Dispose releases the COM object and clears the field, so Save must come before Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace ZenvoTro.Windows.Win32
{
    /// <summary>
    /// A shell shortcut (.lnk file), written through the shell's IShellLink object.
    /// </summary>
    public class ShellLink : IDisposable
    {
        /// <summary>
        /// Creating the ComImport class makes the COM runtime instantiate the shell link object,
        /// and the cast performs a QueryInterface for IShellLinkW.
        /// </summary>
        private IShellLinkW _link = (IShellLinkW)new CShellLink();

        /// <summary>
        /// The path the shortcut opens.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// The file holding the shortcut's icon; the target's icon when null.
        /// </summary>
        public string IconPath { get; set; }

        /// <summary>
        /// Index of the icon inside IconPath, 0 being the first; it is ignored when IconPath is
        /// null.
        /// </summary>
        public int IconIndex { get; set; }

        /// <summary>
        /// Writes the shortcut to <paramref name="lnkPath"/>.
        /// </summary>
        public void Save(string lnkPath)
        {
            _link.SetPath(Target);
            if (IconPath != null)
            {
                _link.SetIconLocation(IconPath, IconIndex);
            }
            ((IPersistFile)_link).Save(lnkPath, true);
        }

        public void Dispose()
        {
            if (_link != null)
            {
                // FinalReleaseComObject drops every reference the runtime wrapper holds at once,
                // so the native object is freed now instead of at garbage collection; clearing the
                // field makes a second Dispose do nothing.
                Marshal.FinalReleaseComObject(_link);
                _link = null;
            }
        }

        /// <summary>
        /// An empty ComImport class whose GUID is the CLSID of the shell link object; `new
        /// CShellLink()` creates that object.
        /// </summary>
        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        private class CShellLink
        {
        }

        /// <summary>
        /// COM calls these methods by their slot in the vtable after the three IUnknown methods, so
        /// every method must stay declared in this exact order even if unused; removing GetPath,
        /// for example, would make SetPath call the wrong native method.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([MarshalAs(UnmanagedType.LPWStr)] StringBuilder file, int maxPath, IntPtr findData, uint flags);
            void GetIDList(out IntPtr idList);
            void SetIDList(IntPtr idList);
            void GetDescription([MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string name);
            void GetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] StringBuilder directory, int maxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string directory);
            void GetArguments([MarshalAs(UnmanagedType.LPWStr)] StringBuilder arguments, int maxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string arguments);
            void GetHotkey(out short hotkey);
            void SetHotkey(short hotkey);
            void GetShowCmd(out int showCmd);
            void SetShowCmd(int showCmd);
            void GetIconLocation([MarshalAs(UnmanagedType.LPWStr)] StringBuilder iconPath, int maxIconPath, out int iconIndex);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string iconPath, int iconIndex);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string relativePath, uint reserved);
            void Resolve(IntPtr window, uint flags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string file);
        }
    }
}
