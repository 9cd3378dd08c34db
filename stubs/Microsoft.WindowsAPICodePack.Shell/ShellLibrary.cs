// Stand-in for the Microsoft.WindowsAPICodePack.Shell package: a Windows library (a *.library-ms file of the
// Libraries known folder), read from its XML description.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType
    {
        Default
    }

    /// <summary>
    /// A file system folder.
    /// </summary>
    public class ShellFileSystemFolder
    {
        public ShellFileSystemFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>
    /// A library and the folders it gathers.
    /// </summary>
    public class ShellLibrary : IEnumerable<ShellFileSystemFolder>, IDisposable
    {
        private static readonly Guid LibrariesFolderId = new Guid("1B3EA5DC-B587-4786-B4EF-BD1DC332AEAE");
        private static readonly XNamespace LibraryNamespace = "http://schemas.microsoft.com/windows/2009/library";
        private const string KnownFolderPrefix = "knownfolder:";

        private readonly string _displayName;
        private readonly List<ShellFileSystemFolder> _folders;

        private ShellLibrary(string displayName, List<ShellFileSystemFolder> folders)
        {
            _displayName = displayName;
            _folders = folders;
        }

        /// <summary>
        /// Libraries exist from Windows 7 on.
        /// </summary>
        public static bool IsPlatformSupported => OperatingSystem.IsWindowsVersionAtLeast(6, 1);

        /// <summary>
        /// The folder holding the library files, or null where there are no libraries.
        /// </summary>
        public static ShellFileSystemFolder LibrariesKnownFolder
            => IsPlatformSupported ? new ShellFileSystemFolder(GetKnownFolderPath(LibrariesFolderId)) : null;

        /// <summary>
        /// Reads the library <paramref name="libraryName"/> of the Libraries known folder. Nothing is written back,
        /// whatever <paramref name="isReadOnly"/> says.
        /// </summary>
        public static ShellLibrary Load(string libraryName, bool isReadOnly)
        {
            var file = Path.Combine(LibrariesKnownFolder.Path, libraryName + ".library-ms");
            var document = XDocument.Load(file);
            var folders = document.Descendants(LibraryNamespace + "url")
                .Select(url => new ShellFileSystemFolder(ResolveUrl(url.Value.Trim())))
                .ToList();
            var name = document.Root?.Element(LibraryNamespace + "name")?.Value;
            return new ShellLibrary(ResolveDisplayName(name) ?? libraryName, folders);
        }

        /// <summary>
        /// The name shown for the library.
        /// </summary>
        public string GetDisplayName(DisplayNameType displayNameType)
        {
            return _displayName;
        }

        public IEnumerator<ShellFileSystemFolder> GetEnumerator()
        {
            return _folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The library holds no system resource.
        /// </summary>
        public void Dispose()
        {
        }

        private static string ResolveUrl(string url)
        {
            return url.StartsWith(KnownFolderPrefix, StringComparison.OrdinalIgnoreCase)
                ? GetKnownFolderPath(Guid.Parse(url.Substring(KnownFolderPrefix.Length)))
                : url;
        }

        private static string ResolveDisplayName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // A name such as "@shell32.dll,-34575" refers to a localized resource string.
            if (!name.StartsWith("@"))
            {
                return name;
            }
            var buffer = new StringBuilder(260);
            return SHLoadIndirectString(name, buffer, buffer.Capacity, IntPtr.Zero) == 0 ? buffer.ToString() : null;
        }

        private static string GetKnownFolderPath(Guid folderId)
        {
            Marshal.ThrowExceptionForHR(SHGetKnownFolderPath(folderId, 0, IntPtr.Zero, out var path));
            return path;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid folderId, uint flags, IntPtr token, out string path);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int SHLoadIndirectString(string source, StringBuilder output, int outputSize, IntPtr reserved);
    }
}
