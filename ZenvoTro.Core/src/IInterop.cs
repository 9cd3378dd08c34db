/*
 * Platform interop contract gathering operating-system services: default mail client lookup and
 * launch, PAC proxy resolution, command-line splitting, long path names, storage space, file
 * identity and representation, file replacement, recycle bin, low-level file creation, display
 * names, icons and images, and port and file-in-use checks.
 */
using System.IO;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core
{
    public interface IInterop
    {
        string GetDefaultMailClient();
        string GetProxyForUrlFromPac(string sUrl, string sPacUri);
        string GetFileTypeDescription(string pattern);
        string[] CommandLineToArgs(string commandLine);
        string GetLongPathName(string fileName);
        /// <summary>
        /// Both sizes come back through out parameters rather than a return value.
        /// </summary>
        void GetStorageInfo(string path, out long totalSpace, out long availableFreeSpace);
        string GetUniqueFileSystemEntryIdentifier(string path);
        string GetFileSystemRepresentation(string root, string path);
        void ReplaceFile(string replacedFileName, string replacementFileName, string backupFileName);
        void SendToRecycleBin(string path);
        FileStream CreateFile(string path, FileMode mode, FileAccess access, FileShare share, FileAttributes attributes, FileOptions options);
        string GetDisplayName(string path);
        IPortableImage GetIcon(IconType type);
        IPortableImage GetIcon(string path, bool largeIcon = false, bool useFileAttributes = false);
        IPortableImage GetFoldersIcon(bool largeIcon = false);
        IPortableImage CreateImageSource(string path);
        bool PortAlreadyInUse(int basePort);
        bool FileIsInUse(string filePath);
        void RunDefaultMailClient(string subject, string body);
    }
}
