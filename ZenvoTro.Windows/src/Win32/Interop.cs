/*
 * Wraps Win32 shell, file, window, WinHTTP, network and Restart Manager calls behind IInterop so
 * callers see managed types and exceptions. File operations send paths through
 * EnsureLongPathPrefix before the native call, and the shell file operation turns its non-zero
 * result into a typed exception through RaiseException. Shell icons all end in
 * GetImageSourceFromHandle, which copies the icon into an IPortableImage and then destroys the
 * native handle. SHGetFileInfo calls run through StaExecutor, and their out-structure is read only
 * after Execute returns. Failed native calls mostly become exceptions built from the last Win32
 * error; the lookup-style methods return null instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using ZenvoTro.Core;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Windows.Business.RestartManager;
using Microsoft.WindowsAPICodePack.Shell;
using Exception = System.Exception;
using FileAccess = System.IO.FileAccess;
using Path = Alphaleonis.Win32.Filesystem.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;
using System.Linq;
using System.Net.NetworkInformation;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Windows.Util.Threading;

// ReSharper disable InconsistentNaming
#pragma warning disable 649
#pragma warning disable 169
namespace ZenvoTro.Windows.Win32
{
    public class Interop : IInterop
    {
        /// <summary>
        /// Win32 attribute and flag values passed straight to SHGetFileInfo and CreateFile.
        /// </summary>
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        /// <summary>
        /// Returns the default value of the Clients\Mail key, or null when neither hive provides a
        /// non-blank one.
        /// </summary>
        public string GetDefaultMailClient()
        {
            // check HKCU first then HKLM if not found
            var client = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Clients\Mail", "", null);
            // A blank per-user value is treated like a missing one, so the machine-wide setting is
            // used as a fallback.
            if (string.IsNullOrWhiteSpace(client))
                client = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail", "", null);
            return client;
        }

        public void SendToRecycleBin(string path)
        {
            // AllowUndo is what sends the item to the Recycle Bin instead of deleting it outright;
            // Silent and NoConfirmation keep the shell from showing progress or prompts.
            var fileop = new SHFILEOPSTRUCT
            {
                wFunc = FileOperationType.Delete,
                pFrom = path + '\0',
                fFlags = FileOperationFlags.Silent
                         | FileOperationFlags.NoConfirmation
                         | FileOperationFlags.AllowUndo
            };

            // Delete the file
            var result = NativeMethods.SHFileOperation(ref fileop);
            // SHFileOperation returns 0 on success; any other code becomes a typed exception.
            if (result != 0)
            {
                RaiseException(result, path);
            }
        }

        /// <summary>
        /// Replaces the contents of replacedFileName with replacementFileName, keeping a copy of
        /// the old file in backupFileName when that is not null.
        /// </summary>
        public void ReplaceFile(string replacedFileName, string replacementFileName, string backupFileName)
        {
            replacedFileName = EnsureLongPathPrefix(replacedFileName);
            replacementFileName = EnsureLongPathPrefix(replacementFileName);
            // A null backup is passed through unchanged so the native call skips making a backup.
            backupFileName = backupFileName == null ? null : EnsureLongPathPrefix(backupFileName);

            // Cannot ensure atomicity when the source file is deleted after replaceFileName is replaced.
            // We do a Delete-Move instead and alert the caller of the file system exception so he can deal
            // with the consequences himself.
            if (NativeMethods.ReplaceFile(replacedFileName, replacementFileName, backupFileName, ReplaceFileFlags.None, IntPtr.Zero, IntPtr.Zero))
                return;
            // The last Win32 error is read right after the failed call, before other calls can
            // overwrite it.
            var exception = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            // Only an access-denied failure falls back to copy, delete and move; any other error
            // is rethrown as is.
            if (exception is UnauthorizedAccessException)
            {
                // A directory can't be handled by the copy-delete-move fallback, so it gets its
                // own exception.
                if (Directory.Exists(replacedFileName))
                    throw new CannotReplaceDirectoryException("This method cannot replace directories.", exception);

                // Delete the file in a separate step instead of as part of the replace with delete flag (doesn't seem to work)
                if (backupFileName != null)
                    File.Copy(replacedFileName, backupFileName, true);
                // Delete must come before Move, because File.Move won't overwrite an existing
                // destination.
                File.Delete(replacedFileName);
                File.Move(replacementFileName, replacedFileName);
            }
            else
                throw exception;
        }

        /// <summary>
        /// Expands short (8.3) path components to their long names and returns the path without the
        /// long-path prefix.
        /// </summary>
        public string GetLongPathName(string fileName)
        {
            fileName = EnsureLongPathPrefix(fileName);
            // Starts with room for 1024 characters and grows only if the API reports a longer
            // result.
            var longFileName = new StringBuilder(1024);
            while (true)
            {
                // A return of 0 is a failure; a value within capacity is the length written; a
                // larger value is the buffer size needed.
                var result = NativeMethods.GetLongPathName(fileName, longFileName, longFileName.Capacity);
                if (result == 0)
                {
                    // ThrowExceptionForHR throws for the failure HRESULT, so the loop ends there.
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    break;
                }
                else if (result <= longFileName.Capacity)
                {
                    break;
                }
                // Example: a 1500-character long name returns 1501 (the size including the
                // terminator), capacity grows to at least 1501, and the next pass fits.
                longFileName.EnsureCapacity(result);
            }

            // Goes back through RemoveLongPathPrefix so the caller doesn't get the prefixed form
            // the query used.
            return RemoveLongPathPrefix(longFileName.ToString());
        }

        /// <summary>
        /// Maps the SHFileOperation result code to an exception, so this method never returns
        /// normally.
        /// </summary>
        private static void RaiseException(int result, string path)
        {
            switch (result)
            {
                // Codes 2 and 3 become the standard .NET not-found exceptions so callers can catch
                // them like ordinary IO errors.
                case 2:
                   throw new FileNotFoundException("Could not find file '" + path + "'");
                case 3:
                    throw new DirectoryNotFoundException("Could not find a part of the path '" + path + "'");
                case 113:
                    throw new Win32Exception("The source and destination files are the same file.");
                case 114:
                    throw new Win32Exception("Multiple file paths were specified in the source buffer, but only one destination file path.");
                case 115:
                    throw new Win32Exception("Rename operation was specified but the destination path is a different directory. Use the move operation instead.");
                case 116:
                    throw new Win32Exception("The source is a root directory, which cannot be moved or renamed.");
                case 117:
                    throw new Win32Exception("The operation was canceled by the user, or silently canceled if the appropriate flags were supplied to SHFileOperation.");
                case 118:
                    throw new Win32Exception("The destination is a subtree of the source.");
                case 120:
                    throw new Win32Exception("Security settings denied access to the source.");
                case 121:
                    throw new Win32Exception("The source or destination path exceeded or would exceed MAX_PATH.");
                case 122:
                    throw new Win32Exception("The operation involved multiple destination paths, which can fail in the case of a move operation.");
                case 124:
                    // The invalid-path code is the only one mapped to InvalidFilesException.
                    throw new InvalidFilesException("The path in the source or destination or both was invalid.");
                case 125:
                    throw new Win32Exception("The source and destination have the same parent folder.");
                case 126:
                    throw new Win32Exception("The destination path is an existing file.");
                case 128:
                    throw new Win32Exception("The destination path is an existing folder.");
                case 129:
                    throw new Win32Exception("The name of the file exceeds MAX_PATH.");
                case 130:
                    throw new Win32Exception("The destination is a read-only CD-ROM, possibly unformatted.");
                case 131:
                    throw new Win32Exception("The destination is a read-only DVD, possibly unformatted.");
                case 132:
                    throw new Win32Exception("The destination is a writable CD-ROM, possibly unformatted.");
                case 133:
                    throw new Win32Exception("The file involved in the operation is too large for the destination media or file system.");
                case 134:
                    throw new Win32Exception("The source is a read-only CD-ROM, possibly unformatted.");
                case 135:
                    throw new Win32Exception("The source is a read-only DVD, possibly unformatted.");
                case 136:
                    throw new Win32Exception("The source is a writable CD-ROM, possibly unformatted.");
                case 183:
                    throw new Win32Exception("MAX_PATH was exceeded during the operation.");
                case 0x402:
                    throw new Win32Exception("An unknown error occurred. This is typically due to an invalid path in the source or destination. This error does not occur on Windows Vista and later.");
                // Code 1223 becomes an OperationCanceledException that keeps the system message
                // and the Win32Exception as inner exception.
                case 1223:
                    var win32Exception = new Win32Exception(result);
                    throw new OperationCanceledException(win32Exception.Message, win32Exception);
                case 0x10000:
                    throw new Win32Exception("An unspecified error occurred on the destination.");
                case 0x10074:
                    throw new Win32Exception("Destination is a root directory and cannot be renamed.");
                // Unlisted codes fall back to the system message for that code.
                default:
                    throw new Win32Exception(result);
            }
        }

        /// <summary>
        /// Returns the shell's display name for an existing path, or null when SHGetFileInfo
        /// reports failure with a return of 0.
        /// </summary>
        public string GetDisplayName(string path)
        {
            var fileinfo = new SHFILEINFO();
            // run on STA thread to avoid invalid COM/OLE exceptions
            var shell32FileInfoSuccessful = StaExecutor.Instance.Execute(() =>
                NativeMethods.SHGetFileInfo(path, 0, out fileinfo, (uint)Marshal.SizeOf(fileinfo), SHGFI.DISPLAYNAME));
            // fileinfo is captured by the lambda and written by the out argument; it holds the
            // result only because Execute returns after the call finishes.
            return shell32FileInfoSuccessful != 0 ? fileinfo.szDisplayName : null;
        }

        /// <summary>
        /// Asks the shell for the path's icon; with useFileAttributes the path need not exist and
        /// the icon is chosen from its name.
        /// </summary>
        public IPortableImage GetIcon(string path, bool largeIcon = false, bool useFileAttributes = false)
        {
            var fileinfo = new SHFILEINFO();

            var flags = SHGFI.ICON;
            // SHGFI.ICON alone gives the large icon; adding SMALLICON switches to the small one.
            flags |= largeIcon ? 0 : SHGFI.SMALLICON;

            // the USEFILEATTRIBUTES flag seems to be needed so that the shell will not query the disk
            if (useFileAttributes)
                flags |= SHGFI.USEFILEATTRIBUTES;

            // run on STA thread to avoid invalid COM/OLE exceptions
            StaExecutor.Instance.Execute(() => NativeMethods.SHGetFileInfo(path, 0, out fileinfo, (uint)Marshal.SizeOf(fileinfo), flags));

            // The SHGetFileInfo return value is not checked; a failed call leaves hIcon zero,
            // which becomes null.
            return GetImageSourceFromHandle(fileinfo);
        }

        /// <summary>
        /// Converts a shell icon handle into an IPortableImage and frees that handle in every case.
        /// </summary>
        private static IPortableImage GetImageSourceFromHandle(SHFILEINFO fileinfo)
        {
            var handle = fileinfo.hIcon;
            if (handle == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                // Icon.FromHandle does not take ownership of the handle, so disposing bmp does not
                // free it.
                using var bmp = Icon.FromHandle(handle);
                return SkiaPortableImage.Create(bmp);
            }
            finally
            {
                // Runs after the image is created or creation throws, so the handle from
                // SHGetFileInfo is never leaked.
                NativeMethods.DestroyIcon(handle);
            }
        }

        /// <summary>
        /// Splits a command line using the Windows argument rules. Example: a.exe "b c" d gives
        /// three entries: a.exe, b c and d.
        /// </summary>
        public string[] CommandLineToArgs(string commandLine)
        {
            // The result is one block holding argc string pointers followed by the strings; a zero
            // pointer means failure.
            var parsedArgv = NativeMethods.CommandLineToArgvW(commandLine, out var argc);

            if (parsedArgv == IntPtr.Zero)
            {
                // The parameterless Win32Exception takes its code from the last Win32 error.
                throw new Win32Exception();
            }

            try
            {
                var result = new string[ argc ];

                for (var i = 0; i < result.Length; i++)
                {
                    // The pointer for entry i sits i pointer-widths into the block, 8 bytes apart
                    // in a 64-bit process.
                    var unmanagedString = Marshal.ReadIntPtr(parsedArgv, i * IntPtr.Size);
                    result[ i ] = Marshal.PtrToStringUni(unmanagedString);
                }

                return result;
            }
            finally
            {
                // The whole block is freed in one call after the strings are copied into managed
                // memory, and also if copying throws.
                Marshal.FreeHGlobal(parsedArgv);
            }
        }

        public static void MakeSystemFolder(string path)
        {
            NativeMethods.PathMakeSystemFolder(path);
        }

        public static void UnmakeSystemFolder(string path)
        {
            NativeMethods.PathUnmakeSystemFolder(path);
        }

        /// <summary>
        /// Returns the shell's generic folder icon without reading any real folder.
        /// </summary>
        public IPortableImage GetFoldersIcon(bool largeIcon = false)
        {
            var shfi = new SHFILEINFO();

            // With USEFILEATTRIBUTES the shell trusts the given directory attribute, so the path
            // string below only has to be non-empty.
            var attributes = SHGFI.ICON | SHGFI.USEFILEATTRIBUTES;
            attributes |= largeIcon ? 0 : SHGFI.SMALLICON;

            // run on STA thread to avoid invalid COM/OLE exceptions
            StaExecutor.Instance.Execute(() => NativeMethods.SHGetFileInfo("anyNonEmptyStringWillDo", FILE_ATTRIBUTE_DIRECTORY, out shfi, (uint)Marshal.SizeOf(shfi), attributes));

            return GetImageSourceFromHandle(shfi);
        }

        /// <summary>
        /// Maps a message-box style icon kind to a small stock shell icon; None yields null and
        /// unknown values throw.
        /// </summary>
        public IPortableImage GetIcon(IconType type)
        {
            StockIconIdentifier identifier;
            switch (type)
            {
                case IconType.None:
                    return null;
                case IconType.Error:
                    identifier = StockIconIdentifier.Error;
                    break;
                case IconType.Question:
                    identifier = StockIconIdentifier.Help;
                    break;
                case IconType.Warning:
                    identifier = StockIconIdentifier.Warning;
                    break;
                case IconType.Information:
                    identifier = StockIconIdentifier.Info;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }

            // The stock icon is disposed once its image has been copied.
            using (var stockIcon = new StockIcon(identifier, StockIconSize.Small, false, false))
            {
                return SkiaPortableImage.Create(stockIcon.Icon);
            }
        }

        /// <summary>
        /// Builds an image from the file's bytes; the stream is closed as soon as Create returns.
        /// </summary>
        public IPortableImage CreateImageSource(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return SkiaPortableImage.Create(stream);
            }
        }

        /// <summary>
        /// Tells the shell that the item at path changed so views can refresh it.
        /// </summary>
        public static void NotifyItemChanged(string path, bool recursive)
        {
            // PathW marks path as a UTF-16 path string rather than an item ID list.
            var flags = SHChangeNotifyFlags.PathW;
            if (recursive)
            {
                flags |= SHChangeNotifyFlags.NotifyRecursive;
            }

            NativeMethods.SHChangeNotify(SHChangeNotifyEvents.UpdateItem, flags, path, null);
        }

        [SuppressMessage("ReSharper", "BitwiseOperatorOnEnumWithoutFlags")]
        public FileStream CreateFile(string path, FileMode mode, FileAccess access, FileShare share, FileAttributes attributes, FileOptions options)
        {
            // FileAttributes and FileOptions share the single flags-and-attributes value of Win32
            // CreateFile, so they are ORed together before the call.
            return new FileStream(
                CreateFileWithFlagsAndAttributes(path, mode, access, share, (uint)attributes | (uint)options),
                access);
        }

        /// <summary>
        /// Opens or creates the file through the native CreateFile with a long-path prefix; the
        /// caller owns the returned handle.
        /// </summary>
        private static SafeFileHandle CreateFileWithFlagsAndAttributes(string path, FileMode mode, FileAccess access, FileShare share, uint flagsAndAttributes)
        {
            path = EnsureLongPathPrefix(path);
            var handle = NativeMethods.CreateFile(
                path,
                access,
                share,
                IntPtr.Zero,
                mode,
                flagsAndAttributes,
                IntPtr.Zero);

            if (handle.IsInvalid)
            {
                // Failure is reported through the last Win32 error, turned into the matching
                // managed exception.
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            return handle;
        }

        /// <summary>
        /// Returns the proxy string that the PAC script at sPacUri gives for sUrl, or null when the
        /// lookup fails.
        /// </summary>
        public string GetProxyForUrlFromPac(string sUrl, string sPacUri)
        {
            IntPtr session = NativeMethods.WinHttpOpen("User", WinHttpOpenAccessType.WINHTTP_ACCESS_TYPE_DEFAULT_PROXY, IntPtr.Zero, IntPtr.Zero, 0);

            //setup autoproxy arguments
            WINHTTP_AUTOPROXY_OPTIONS autoProxyOptions = new WINHTTP_AUTOPROXY_OPTIONS();
            WINHTTP_PROXY_INFO info = new WINHTTP_PROXY_INFO();
            // CONFIG_URL makes WinHTTP evaluate the script at lpszAutoConfigUrl.
            autoProxyOptions.dwFlags = WinHttpAutoProxyFlags.WINHTTP_AUTOPROXY_CONFIG_URL;
            autoProxyOptions.dwAutoDetectFlags = WinHttpAutodetect.WINHTTP_AUTO_DETECT_TYPE_DHCP | WinHttpAutodetect.WINHTTP_AUTO_DETECT_TYPE_DNS_A;
            autoProxyOptions.lpszAutoConfigUrl = sPacUri;

            bool result = NativeMethods.WinHttpGetProxyForUrl(session, sUrl, ref autoProxyOptions, ref info);

            // The session is closed before info is read; the strings in info are separate
            // allocations that are freed with GlobalFree below.
            NativeMethods.WinHttpCloseHandle(session);
            // The proxy string is copied to managed memory before its native buffer is freed.
            var proxy = result ? Marshal.PtrToStringUni(info.lpszProxy) : null;
            NativeMethods.GlobalFree(info.lpszProxy);
            NativeMethods.GlobalFree(info.lpszProxyBypass);
            return proxy;
        }

        /// <summary>
        /// Returns the shell's type description for a name or extension such as .txt; no file needs
        /// to exist.
        /// </summary>
        public string GetFileTypeDescription(string fileNameOrExtension)
        {
            var fileinfo = new SHFILEINFO();
            // run on STA thread to avoid invalid COM/OLE exceptions
            var shell32FileInfoSuccessful = StaExecutor.Instance.Execute(() =>
                NativeMethods.SHGetFileInfo(fileNameOrExtension, FILE_ATTRIBUTE_NORMAL, out fileinfo, (uint)Marshal.SizeOf(fileinfo), SHGFI.TYPENAME | SHGFI.USEFILEATTRIBUTES));
            return shell32FileInfoSuccessful != 0 ? fileinfo.szTypeName : null;
        }

        /// <summary>
        /// Reports total size and the free space available to the calling user for the volume
        /// holding path.
        /// </summary>
        public void GetStorageInfo(string path, out long totalSpace, out long availableFreeSpace)
        {
            // The third value, total free bytes on the volume, is discarded; available may be
            // smaller when quotas apply.
            if (!NativeMethods.GetDiskFreeSpaceEx(path, out var available, out var total, out _))
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            // The unsigned byte counts are cast to long to match the interface.
            totalSpace = (long)total;
            availableFreeSpace = (long)available;
        }

        /// <summary>
        /// Hides the close button on the specified window.
        /// </summary>
        /// <remarks>
        /// See http://support.microsoft.com/kb/137132
        /// </remarks>
        public static void HideCloseButtonOnWindow(IntPtr handle)
        {
            // Reads the current style and clears only WS_SYSMENU, so all other style bits stay as
            // they were.
            NativeMethods.SetWindowLong(handle, GwlIndex.GWL_STYLE, NativeMethods.GetWindowLong(handle, GwlIndex.GWL_STYLE) & ~WindowStyles.WS_SYSMENU);
        }

        public static string GetKnownFolderPath(Guid guid)
        {
            // A null token and flags of 0 query the current user's folder; any non-zero HRESULT
            // gives null.
            return NativeMethods.SHGetKnownFolderPath(ref guid, 0, IntPtr.Zero, out var path) == 0 ? path : null;
        }

        /// <summary>
        /// Adds the long-path prefix through the aliased Alphaleonis Path so native calls accept
        /// paths longer than MAX_PATH.
        /// </summary>
        internal static string EnsureLongPathPrefix(string path)
        {
            return Path.GetLongPath(path);
        }

        /// <summary>
        /// Used on results of prefixed queries to return them through the Alphaleonis
        /// Path.GetFullPath.
        /// </summary>
        internal static string RemoveLongPathPrefix(string path)
        {
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// Returns the window's title, cut to at most 255 characters by the fixed buffer.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            var title = new StringBuilder(256);
            // A return of 0 can also mean an empty title, so it throws only when the last error is
            // non-zero.
            if (NativeMethods.GetWindowText(hWnd, title, title.Capacity) == 0)
            {
                var errno = Marshal.GetLastWin32Error();
                if (errno != 0)
                {
                    throw new Win32Exception(errno);
                }
            }
            return title.ToString();
        }

        /// <summary>
        /// Same pattern as GetWindowText: a 256-character buffer, and an exception only when 0
        /// comes with a non-zero last error.
        /// </summary>
        public static string GetClassName(IntPtr hWnd)
        {
            var name = new StringBuilder(256);
            if (NativeMethods.GetClassName(hWnd, name, name.Capacity) == 0)
            {
                var errno = Marshal.GetLastWin32Error();
                if (errno != 0)
                {
                    throw new Win32Exception(errno);
                }
            }
            return name.ToString();
        }

        /// <summary>
        /// Finds the control with keyboard focus in whichever application owns the foreground
        /// window.
        /// </summary>
        public static NativeWindowInfo GetFocusedControlInForegroundWindow()
        {
            var foregroundWindowThreadId = NativeMethods.GetWindowThreadProcessId(NativeMethods.GetForegroundWindow(), out _);
            var currentThreadId = NativeMethods.GetCurrentThreadId();
            var attached = false;
            try
            {
                // GetFocus only sees focus in windows whose thread shares the caller's input
                // queue, so the two threads' input is attached for the query.
                attached = NativeMethods.AttachThreadInput(currentThreadId, foregroundWindowThreadId, true);
                if (attached)
                {
                    return new NativeWindowInfo(NativeMethods.GetFocus());
                }
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                // Detaching only after a successful attach leaves the input queues as they were
                // found.
                if (attached)
                {
                    NativeMethods.AttachThreadInput(currentThreadId, foregroundWindowThreadId, false);
                }
            }
        }

        /// <summary>
        /// Builds an identifier that stays the same for one file or folder across renames, as
        /// "volume serial-file index".
        /// </summary>
        public string GetUniqueFileSystemEntryIdentifier(string path)
        {
            // Backup semantics lets CreateFile open directories as well as files; the share flags
            // avoid blocking other users of the entry.
            using (var handle = CreateFileWithFlagsAndAttributes(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, FILE_FLAG_BACKUP_SEMANTICS))
            {
                if (!handle.IsInvalid && !handle.IsClosed && NativeMethods.GetFileInformationByHandle(handle, out var info))
                {
                    // Example: FileIndexHigh 1 and FileIndexLow 5 give 4294967301.
                    var fileIndex = ((ulong)info.FileIndexHigh << 32) | info.FileIndexLow;

                    // it is possible that the volume serial number or the file index is zero
                    // see the 'Stability' section of https://msdn.microsoft.com/en-us/library/windows/desktop/aa363788(v=vs.85).aspx
                    if (info.VolumeSerialNumber != 0 && fileIndex != 0)
                    {
                        return $"{info.VolumeSerialNumber}-{fileIndex}";
                    }
                    // When either part is zero the pair can't identify the entry, so the path
                    // itself is used instead.
                    return path;
                }
                // Reached when GetFileInformationByHandle returns false; the exception comes from
                // its last error.
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }

        public string GetFileSystemRepresentation(string root, string path)
        {
            // on Windows there isn't any difference in file system name encoding
            return path;
        }

        /// <summary>
        /// Checks only active TCP listeners, on any local address, for the given port.
        /// </summary>
        public bool PortAlreadyInUse(int port)
        {
            var ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            return ipEndPoints.Any(endPoint => endPoint.Port == port);
        }

        public bool FileIsInUse(string filePath)
        {
            // The Restart Manager session is disposed once the query ends; any process using the
            // file counts as in use.
            using (var wrapper = new RestartManagerWrapper().Initialize())
                return wrapper.FindUsingProcesses(filePath).Any();
        }

        public void RunDefaultMailClient(string subject, string body)
        {
            // Subject and body are percent-encoded for the mailto URI; a null subject becomes
            // empty, while body must not be null because Uri.EscapeDataString rejects null.
            Process.Start(new ProcessStartInfo("mailto:?subject=" + Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(body)) { UseShellExecute = true });
        }
    }
}
