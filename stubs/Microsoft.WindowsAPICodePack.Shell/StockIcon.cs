// Stand-in for the Microsoft.WindowsAPICodePack.Shell package: a Windows stock icon, read with SHGetStockIconInfo.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// Stock icon identifiers (SHSTOCKICONID values).
    /// </summary>
    public enum StockIconIdentifier
    {
        Help = 23,
        Warning = 78,
        Info = 79,
        Error = 80
    }

    /// <summary>
    /// Stock icon sizes (SHGSI size flags).
    /// </summary>
    public enum StockIconSize
    {
        Small = 0x1
    }

    /// <summary>
    /// A system stock icon; disposing it destroys the icon handle.
    /// </summary>
    public class StockIcon : IDisposable
    {
        private const uint ShgsiIcon = 0x100;
        private const uint ShgsiLinkOverlay = 0x8000;
        private const uint ShgsiSelected = 0x10000;

        private IntPtr _handle;

        public StockIcon(StockIconIdentifier identifier, StockIconSize size, bool isLinkOverlay, bool isSelected)
        {
            var flags = ShgsiIcon | (uint)size | (isLinkOverlay ? ShgsiLinkOverlay : 0) | (isSelected ? ShgsiSelected : 0);
            var info = new StockIconInfo { Size = (uint)Marshal.SizeOf<StockIconInfo>() };
            Marshal.ThrowExceptionForHR(SHGetStockIconInfo(identifier, flags, ref info));
            _handle = info.IconHandle;
        }

        /// <summary>
        /// The icon; it stays valid until the stock icon is disposed.
        /// </summary>
        public Icon Icon => Icon.FromHandle(_handle);

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                DestroyIcon(_handle);
                _handle = IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct StockIconInfo
        {
            public uint Size;
            public IntPtr IconHandle;
            public int SystemImageIndex;
            public int IconIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string Path;
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetStockIconInfo(StockIconIdentifier identifier, uint flags, ref StockIconInfo info);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
    }
}
