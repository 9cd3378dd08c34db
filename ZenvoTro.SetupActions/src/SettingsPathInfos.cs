/*
 * Resolves the folder that holds the settings file, either from an app info provider or from the
 * setup values.
 */
using System;
using System.IO;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.SetupActions
{
    public class SettingsPathInfos
    {
        public SettingsPathInfos(IAppInfoProvider appInfoProvider, bool allUsers = false)
        {
            SettingsFolderPath = allUsers ? appInfoProvider.GetCommonAppDataPath() : appInfoProvider.GetUserAppDataPath();
        }

        /// <summary>
        /// All-users installs use the machine-wide application data folder and other installs the
        /// current user's local one, each followed by the decoded company and product names as
        /// subfolders.
        /// </summary>
        public SettingsPathInfos(SetupInfo setupInfo)
        {
            if (setupInfo.AllUsers)
            {
                SettingsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), setupInfo.CompanyName, setupInfo.ProductName);
            }
            else
            {
                SettingsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), setupInfo.CompanyName, setupInfo.ProductName);
            }
        }

        public string SettingsFolderPath { get; }
    }
}
