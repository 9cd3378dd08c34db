/*
 * Converts between Win32 error codes and HRESULTs and fetches system message text for them. An
 * HRESULT counts as Win32 when the bits tested by IsWin32Error equal 7. The exception overloads
 * first turn the exception into an HRESULT with Marshal.GetHRForException.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenvoTro.Windows.Win32
{
    public static class Win32ErrorUtil
    {
        private const int FACILITY_WIN32 = unchecked((int)0x80070000);
        private const int ERROR_WIN32 = 7;
        private const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;

        /// <summary>
        /// Example: error 5 gives 0x80070000 | 5 = 0x80070005.
        /// </summary>
        public static int GetHRForWin32Error(int errorCode)
        {
            return FACILITY_WIN32 | errorCode;
        }
        /// <summary>
        /// Keeps the low 16 bits; for example, 0x80070005 gives 5. A non-Win32 HRESULT gives 0.
        /// </summary>
        public static int GetWin32ErrorForHR(int hresult)
        {
            if (Win32ErrorUtil.IsWin32Error(hresult))
                return 0xffff & hresult;
            else
                return 0;
        }
        public static bool IsWin32Error(Exception ex)
        {
            return Win32ErrorUtil.IsWin32Error(Marshal.GetHRForException(ex));
        }
        public static bool IsWin32Error(int hresult)
        {
            // Masks bits 12 to 22 and shifts right by 16, leaving bits 16 to 22. Example:
            // 0x80070005 & 0x7FF000 = 0x070000, which shifts to 7, so the result is true.
            return (hresult & 0x7FF000) >> 16 == ERROR_WIN32;
        }
        public static string GetMessageForWin32Error(Exception ex)
        {
            int hResult = Marshal.GetHRForException(ex);
            if (Win32ErrorUtil.IsWin32Error(hResult))
                return Win32ErrorUtil.GetMessageForWin32Error(Win32ErrorUtil.GetWin32ErrorForHR(hResult));
            else
                return null;
        }
        public static int GetWin32ErrorForException(Exception ex)
        {
            int hResult = Marshal.GetHRForException(ex);
            if (Win32ErrorUtil.IsWin32Error(hResult))
                return Win32ErrorUtil.GetWin32ErrorForHR(hResult);
            else
                return 0;
        }
        /// <summary>
        /// Queries the system message table with the default language into a 300-character buffer;
        /// returns null when FormatMessage returns 0.
        /// </summary>
        public static string GetMessageForWin32Error(int errorCode)
        {
            var stringBuilder = new StringBuilder(300);
            /* Should always check the return value of FormatMessage, which will return 0 on error. */
            var result = NativeMethods.FormatMessage(
                FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, errorCode,
                0, stringBuilder, stringBuilder.Capacity, IntPtr.Zero);
            if (result != 0)
                return stringBuilder.ToString();
            else
                return null;
        }
    }
}
