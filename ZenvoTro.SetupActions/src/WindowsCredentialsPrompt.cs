/*
 * Shows the Windows credentials dialog through credui.dll and returns what the user entered as a
 * NetworkCredential. When initial credentials are supplied, CredPackAuthenticationBuffer is called
 * twice: once to learn the needed size and once to fill a CoTaskMem buffer that prefills the
 * dialog. After the dialog returns, CredUnPackAuthenticationBuffer follows the same two-call
 * pattern to size the StringBuilders and then extract user, domain and password. A cancelled
 * dialog returns null, and other native failures throw Win32Exception. Native buffers reached by
 * the dialog step are zeroed and freed in a finally block.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenvoTro.SetupActions
{
    /// <summary>
    /// Values are passed unchanged as the dialog's error argument, so they must be Win32 error
    /// codes; None shows no error.
    /// </summary>
    public enum WindowsCredentialsError
    {
        None = 0,
        InvalidAccountOrPassword = 1326
    }

    /// <summary>
    /// Note: this class doesn't support GenericCredentials, due to limitations of <see cref="CredPackAuthenticationBuffer(CredPackFlags, string, string, IntPtr, ref uint)"/>
    /// by design
    /// </summary>
    public static class WindowsCredentialsPrompt
    {
        /// <summary>
        /// Win32 error codes compared against native results and last-error values below.
        /// </summary>
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const int ERROR_CANCELLED = 1223;

        /// <summary>
        /// Returns its error code directly instead of through the last error, so SetLastError is
        /// not set and the result is checked at 420.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern int CredUIPromptForWindowsCredentials(
            ref CREDUI_INFO pUiInfo,
            WindowsCredentialsError dwAuthError,
            ref uint pulAuthPackage,
            IntPtr pvInAuthBuffer,
            uint ulInAuthBufferSize,
            out IntPtr ppvOutAuthBuffer,
            out uint pulOutAuthBufferSize,
            ref bool pfSave,
            CredUiWinFlags dwFlags);

        /// <summary>
        /// SetLastError is needed so Marshal.GetLastWin32Error reports why a size query or unpack
        /// failed.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredUnPackAuthenticationBuffer(
            CredPackFlags dwFlags,
            IntPtr pAuthBuffer,
            uint cbAuthBuffer,
            StringBuilder pszUserName,
            ref int pcchMaxUserName,
            StringBuilder pszDomainName,
            ref int pcchMaxDomainame,
            StringBuilder pszPassword,
            ref int pcchMaxPassword);

        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredPackAuthenticationBuffer(
            CredPackFlags dwFlags,
            string pszUserName,
            string pszPassword,
            IntPtr pPackedCredentials,
            ref uint pcbPackedCredentials);

        /// <summary>
        /// Shows the Windows credentials dialog.
        /// </summary>
        /// <param name="caption">Title of window</param>
        /// <param name="message">Text message on window</param>
        /// <param name="initialCredentials">Credentials used to prefill the dialog</param>
        /// <param name="error">Error shown on the dialog</param>
        /// <param name="hwndParent">Parent window handle</param>
        public static NetworkCredential Show(
            string caption,
            string message,
            NetworkCredential initialCredentials = null,
            WindowsCredentialsError error = WindowsCredentialsError.None,
            IntPtr hwndParent = default(IntPtr))
        {
            // Set up the user interface options
            var credUI = new CREDUI_INFO
            {
                cbSize = Marshal.SizeOf(typeof(CREDUI_INFO)),
                pszCaptionText = caption,
                pszMessageText = message,
                hwndParent = hwndParent
            };

            // Prepare the initialization buffer
            var pInitialBuffer = IntPtr.Zero;
            // With no initial credentials this stays 0 with a null buffer, so the dialog opens
            // empty.
            var InitialBufferSize = 0u;

            if (initialCredentials != null)
            {
                // For example, domain "CORP" and user "alice" are packed as "CORP\alice"; without
                // a domain, only the user name is packed.
                var dual = initialCredentials.UserName;

                if (!String.IsNullOrEmpty(initialCredentials.Domain))
                {
                    // Not a big fan of the idea of user credentials in local memory, but could not find another way to init the buffer
                    dual = initialCredentials.Domain + "\\" + initialCredentials.UserName;
                }

                // Size query: with a null buffer the call is expected to fail with
                // ERROR_INSUFFICIENT_BUFFER and write the required byte count into
                // InitialBufferSize; any other error is thrown.
                CredPackAuthenticationBuffer(CredPackFlags.ProtectedCredentials | CredPackFlags.GenericCredentials,
                    dual, initialCredentials.Password, IntPtr.Zero, ref InitialBufferSize);

                var lastError = Marshal.GetLastWin32Error();

                if (lastError != ERROR_INSUFFICIENT_BUFFER)
                {
                    throw new Win32Exception(lastError);
                }

                // The second call fills this buffer and may update InitialBufferSize to the bytes
                // actually used.
                pInitialBuffer = Marshal.AllocCoTaskMem((int)InitialBufferSize);

                if (!CredPackAuthenticationBuffer(CredPackFlags.ProtectedCredentials | CredPackFlags.GenericCredentials,
                    dual, initialCredentials.Password, pInitialBuffer, ref InitialBufferSize))
                {
                    lastError = Marshal.GetLastWin32Error();
                    throw new Win32Exception(lastError);
                }
            }

            // Prepare the output buffer
            var pOutputBuffer = IntPtr.Zero;
            var OutputBufferSize = 0u;

            // Show the credentials dialog
            var authPackage = 0u;
            // The native call takes the save flag by reference; the value it returns is not read.
            var dialogSaveCredentials = false;

            try
            {
                var result = CredUIPromptForWindowsCredentials(
                    ref credUI,
                    error,
                    ref authPackage,
                    pInitialBuffer,
                    InitialBufferSize,
                    out pOutputBuffer,
                    out OutputBufferSize,
                    ref dialogSaveCredentials,
                    CredUiWinFlags.Generic);

                // A cancel returns null; the finally block still clears and releases the buffers.
                if (result == ERROR_CANCELLED)
                {
                    return null;
                }
                else if (result != ERROR_SUCCESS)
                {
                    throw new Win32Exception(result);
                }

                // Zero lengths with null builders turn the first unpack call into a size query
                // that reports the lengths each field needs.
                var usernameLength = 0;
                var domainLength = 0;
                var passwordLength = 0;
                CredUnPackAuthenticationBuffer(
                    CredPackFlags.ProtectedCredentials | CredPackFlags.GenericCredentials, 
                    pOutputBuffer, 
                    OutputBufferSize, 
                    null, ref usernameLength, 
                    null, ref domainLength, 
                    null, ref passwordLength);

                var winError = Marshal.GetLastWin32Error();

                if (winError != ERROR_INSUFFICIENT_BUFFER)
                {
                    throw new Win32Exception(winError);
                }

                // Capacities come from the lengths reported by the size query, so the second call
                // has room for each field.
                var sbUser = new StringBuilder(usernameLength);
                var sbDomain = new StringBuilder(domainLength);
                var sbPassword = new StringBuilder(passwordLength);

                if (!CredUnPackAuthenticationBuffer(
                    CredPackFlags.ProtectedCredentials | CredPackFlags.GenericCredentials,
                    pOutputBuffer,
                    OutputBufferSize,
                    sbUser, ref usernameLength,
                    sbDomain, ref domainLength,
                    sbPassword, ref passwordLength))
                {
                    var lastError = Marshal.GetLastWin32Error();
                    throw new Win32Exception(lastError);
                }

                var domain = sbDomain.ToString();
                var user = sbUser.ToString();

                // Only when the native call returned no separate domain is the user name split on
                // a backslash; "CORP\alice" becomes domain "CORP" and user "alice", and only the
                // first two segments are used.
                if (String.IsNullOrEmpty(domain))
                {
                    // can handle cases when username is 'domain\user'
                    var parts = user.Split(new[] { '\\' });
                    if (parts.Length > 1)
                    {
                        domain = parts[0];
                        user = parts[1];
                    }
                }

                var passwword = sbPassword.ToString();
                return new NetworkCredential(user, passwword, domain);
            }
            finally
            {
                // The output buffer is allocated by the dialog call and holds the entered
                // password, so it is overwritten before being released with FreeCoTaskMem.
                if (pOutputBuffer != IntPtr.Zero)
                {
                    // Make sure the memory where the password was stored is cleared
                    SecureZeroMemory(pOutputBuffer, OutputBufferSize);
                    Marshal.FreeCoTaskMem(pOutputBuffer);
                }

                if (pInitialBuffer != IntPtr.Zero)
                {
                    SecureZeroMemory(pInitialBuffer, InitialBufferSize);
                    Marshal.FreeCoTaskMem(pInitialBuffer);
                }
            }
        }

        /// <summary>
        /// Writes zero to each of the length bytes starting at buffer; length is a byte count,
        /// matching the buffer sizes passed in.
        /// </summary>
        private unsafe static void SecureZeroMemory(IntPtr buffer, uint length)
        {
            var p = (byte*)buffer.ToPointer();
            for (var i = 0; i < length; i++)
            {
                p[i] = 0;
            }
        }

        #region Interop structures
        /// <summary>
        /// Sequential Unicode layout and this field order match the native structure; cbSize is set
        /// from Marshal.SizeOf, and hbmBanner is left zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        /// <summary>
        /// Flag values are passed straight to the native functions, so they must equal the native
        /// constants.
        /// </summary>
        [Flags]
        private enum CredPackFlags
        {
            None = 0,
            ProtectedCredentials = 0x1,
            WoWBuffer = 0x2,
            GenericCredentials = 0x4,
            IdProviderCredentials = 0x8
        }

        /// <summary>
        /// Only Generic is used by Show; these values are passed unchanged as the dialog flags.
        /// </summary>
        [Flags]
        private enum CredUiWinFlags
        {
            None = 0,
            Generic = 0x1,
            Checkbox = 0x2,
            AuthPackageOnly = 0x10,
            InCredOnly = 0x20,
            EnumerateAdmins = 0x100,
            EnumerateCurrentUser = 0x200,
            SecurePrompt = 0x1000,
            Pack32WoW = 0x10000000
        }
        #endregion
    }
}
