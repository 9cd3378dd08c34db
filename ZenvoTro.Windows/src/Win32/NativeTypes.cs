/*
 * Win32 interop declarations: structs laid out sequentially so the marshaller copies their fields
 * in declared order and width, and enums holding a subset of the native constants, typed to the
 * native field sizes. Reordering a field or changing an enum's base type changes the native layout
 * and shifts every later field. With CharSet.Unicode, string fields marshal as UTF-16 pointers, as
 * the wide-character API forms expect.
 */
using System;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

// ReSharper disable InconsistentNaming
#pragma warning disable 649
namespace ZenvoTro.Windows.Win32
{
    // The structures and constants of the functions of NativeMethods.

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SHFILEOPSTRUCT
    {
        public IntPtr hwnd;
        public FileOperationType wFunc;
        /// <summary>
        /// The shell reads pFrom as a list of paths ended by an empty string, so a single path
        /// needs an extra '\0' at its end beyond the one the marshaller adds.
        /// </summary>
        public string pFrom;
        public string pTo;
        public FileOperationFlags fFlags;
        /// <summary>
        /// A bool field marshals by default as a 4-byte BOOL, matching the native field.
        /// </summary>
        public bool fAnyOperationsAborted;
        public IntPtr hNameMappings;
        public string lpszProgressTitle;
    }

    internal enum FileOperationType : uint
    {
        Delete = 3
    }

    /// <summary>
    /// ushort because the native flags field is a WORD; a wider type would move every field after
    /// it.
    /// </summary>
    [Flags]
    internal enum FileOperationFlags : ushort
    {
        Silent = 0x4,
        NoConfirmation = 0x10,
        /// <summary>
        /// Combined with Delete, AllowUndo moves items to the Recycle Bin instead of removing them.
        /// </summary>
        AllowUndo = 0x40
    }

    internal enum ReplaceFileFlags : uint
    {
        None = 0
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// Inline fixed-size buffers: 260 and 80 UTF-16 characters are part of the struct size, so
        /// these constants must match the native declaration.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    [Flags]
    internal enum SHGFI : uint
    {
        SMALLICON = 0x1,
        /// <summary>
        /// With this flag the shell answers from the given attributes and file name instead of
        /// opening the file, so the path need not exist.
        /// </summary>
        USEFILEATTRIBUTES = 0x10,
        ICON = 0x100,
        DISPLAYNAME = 0x200,
        TYPENAME = 0x400
    }

    internal enum SHChangeNotifyEvents
    {
        UpdateItem = 0x2000
    }

    /// <summary>
    /// The low bits give the type of the item arguments and the rest are options, combined by OR:
    /// PathW | NotifyRecursive is 0x10005.
    /// </summary>
    [Flags]
    internal enum SHChangeNotifyFlags : uint
    {
        PathW = 0x5,
        NotifyRecursive = 0x10000
    }

    internal enum WinHttpOpenAccessType : uint
    {
        WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0
    }

    [Flags]
    internal enum WinHttpAutoProxyFlags : uint
    {
        WINHTTP_AUTOPROXY_CONFIG_URL = 0x2
    }

    [Flags]
    internal enum WinHttpAutodetect : uint
    {
        WINHTTP_AUTO_DETECT_TYPE_DHCP = 0x1,
        WINHTTP_AUTO_DETECT_TYPE_DNS_A = 0x2
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WINHTTP_AUTOPROXY_OPTIONS
    {
        /// <summary>
        /// With WINHTTP_AUTOPROXY_CONFIG_URL set, lpszAutoConfigUrl must hold the address of the
        /// proxy script.
        /// </summary>
        public WinHttpAutoProxyFlags dwFlags;
        public WinHttpAutodetect dwAutoDetectFlags;
        public string lpszAutoConfigUrl;
        public IntPtr lpvReserved;
        public int dwReserved;
        public bool fAutoLogonIfChallenged;
    }

    /// <remarks>The strings are allocated by WinHTTP, hence pointers to free with GlobalFree.</remarks>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WINHTTP_PROXY_INFO
    {
        public int dwAccessType;
        /// <summary>
        /// IntPtr instead of string keeps the marshaller from reading and freeing these buffers
        /// itself; read them with Marshal.PtrToStringUni before freeing.
        /// </summary>
        public IntPtr lpszProxy;
        public IntPtr lpszProxyBypass;
    }

    internal enum GwlIndex
    {
        GWL_STYLE = -16
    }

    [Flags]
    internal enum WindowStyles : uint
    {
        /// <summary>
        /// Clearing this bit from the GWL_STYLE value removes the window's system menu and its
        /// close button.
        /// </summary>
        WS_SYSMENU = 0x80000
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct BY_HANDLE_FILE_INFORMATION
    {
        public uint FileAttributes;
        /// <summary>
        /// The ComTypes FILETIME holds two 32-bit halves, the same 8 bytes as the native FILETIME.
        /// </summary>
        public FILETIME CreationTime;
        public FILETIME LastAccessTime;
        public FILETIME LastWriteTime;
        public uint VolumeSerialNumber;
        /// <summary>
        /// The size is split in two: ((ulong)FileSizeHigh &lt;&lt; 32) | FileSizeLow, so High 1 and
        /// Low 16 give 4294967312 bytes.
        /// </summary>
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint NumberOfLinks;
        /// <summary>
        /// Together with VolumeSerialNumber, the two index halves identify a file, so two handles
        /// with equal values refer to the same file.
        /// </summary>
        public uint FileIndexHigh;
        public uint FileIndexLow;
    }
}
