/*
 * Writes a per-user browser-emulation registry value under the current executable's file name,
 * which sets the rendering mode for web views hosted by this process. It creates the key when it
 * is missing. Any failure, including a missing executable path, is logged as a warning and is not
 * rethrown.
 */
using System;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using ZenvoTro.Core.Logging;
using Microsoft.Win32;

namespace ZenvoTro.Windows.Util
{
	public static class WebViewVersionFixer
	{
		/*
		https://docs.microsoft.com/en-us/azure/active-directory-b2c/active-directory-b2c-sequence-user-policy#special-configuration-for-embedded-browsers
		https://stackoverflow.com/questions/34026615/allow-new-web-browser-control-to-use-latest-version-of-ie/34027771
		https://blogs.msdn.microsoft.com/ie/2009/06/10/pitfalls-of-ie-automation/
		https://support.microsoft.com/en-us/help/3021964/internet-explorer-ignores-the-feature_browser_emulation-registry-setti
		*/
		public static void EnableLatestAvailableBrowserVersionForWebViews(ILogger logger)
		{
			try
			{
				// The first command-line argument is the executable path as it was launched.
				var executableName = Environment.GetCommandLineArgs().FirstOrDefault(); // Environment.CommandLine could have upper case char
				if (executableName == null)
					throw new Exception("Current executable path is null.");

				// Only the file name is kept, because the value is keyed by executable name and
				// not by full path.
				executableName = Path.GetFileName(executableName);

				const string subKeyPath = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
				// The key is opened writable and created below when it does not exist.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(subKeyPath, true);
				if (key == null)
				{
					key = Registry.CurrentUser.CreateSubKey(subKeyPath);
				}
				using (key)
				{
					// The value name is the executable file name, stored as a DWORD.
					key?.SetValue(executableName, 11000, RegistryValueKind.DWord); // IE 11, Edge mode : https://msdn.microsoft.com/en-us/library/ee330730(v=vs.85).aspx#browser_emulation
				}
			}
			catch (Exception e)
			{
				// The setting is best effort: errors are logged and the caller carries on.
				logger.Warning().WithException(e).WithMessage("Error while setting the registry key to use the latest IE version available for web views.").Log();
			}
		}
	}
}
