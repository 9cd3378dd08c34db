/*
 * Looks up a file extension's MIME type in the registry "Content Type" value, checking the current
 * user's classes before the machine-wide ClassesRoot.
 */
using System;
using ZenvoTro.Business;
using Microsoft.Win32;
#pragma warning disable 618

namespace ZenvoTro.Windows.Business
{
    public class MimeTypeResolver : MimeTypeResolverBase
    {
        /// <summary>
        /// Opened once per process and never disposed. It is null if the key is absent, which
        /// GetMimeTypeForExtension tolerates through the null-conditional call.
        /// </summary>
        private static readonly RegistryKey UserClassesRoot = Registry.CurrentUser.OpenSubKey("Software\\Classes");

        protected override string GetMimeTypeExternal(string extension)
        {
            // Registry subkeys include the dot, so "pdf" becomes ".pdf".
            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }

            return GetMimeTypeForExtension(UserClassesRoot, extension) ?? GetMimeTypeForExtension(Registry.ClassesRoot, extension);
        }

        private static string GetMimeTypeForExtension(RegistryKey classesKey, string extension)
        {
            using (RegistryKey extensionKey = classesKey?.OpenSubKey(extension))
            {
                return extensionKey?.GetValue("Content Type") as string;
            }
        }
    }
}
