/*
 * Writes installer-supplied settings into settings.json under the local application data folder.
 * SetGeneralInfo loads the existing file, or an empty object if there is none. It replaces the
 * General section with the decoded language, adds the Sign and Server sections only when they are
 * absent, and writes the whole object back indented. Stored Sign and Server values therefore
 * survive later runs, while the language is overwritten each time. GetSettingsPath creates the
 * folder before both the read and the write.
 */
using ZenvoTro.SetupActions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace SelbeVia.SetupActions
{
    internal class SettingsService
    {
        public static void SetGeneralInfo(SelbeViaSetupInfo setupInfo, ISetupActionsLogger logger)
        {
            // With no language, the file is neither read nor written, and the method returns
            // normally.
            if (string.IsNullOrWhiteSpace(setupInfo.Language))
            {
                logger.Log("Warning: language can't be null or empty");
                return;
            }
            JObject settings = LoadSettings();
            // Assigning a new JObject discards any other keys that were under General.
            settings["General"] = new JObject
            {
                ["Language"] = setupInfo.Language
            };
            if (settings["Sign"] == null)
            {
                // The temporary folder defaults to the same folder that holds settings.json.
                settings["Sign"] = new JObject
                {
                    ["TemporaryFolderPath"] = GetAppDataPath()
                };
            }
            // ServerUrl is written only when the section is created. A later run with a different
            // server URL leaves the stored one in place, and the ServerURL getter is only read
            // here.
            if (settings["Server"] == null)
            {
                settings["Server"] = new JObject
                {
                    ["ServerUrl"] = setupInfo.ServerURL
                };
            }
            SaveSettings(settings);
        }

        private static JObject LoadSettings()
        {
            string settingsPath = GetSettingsPath(true);
            try
            {
                // Only a missing file falls back to an empty object. Malformed JSON or a read
                // error propagates to PerformAction's catch, which returns -1.
                return JObject.Parse(File.ReadAllText(settingsPath));
            }
            catch (FileNotFoundException)
            {
                return new JObject();
            }
        }

        private static void SaveSettings(JObject settings)
        {
            string settingsPath = GetSettingsPath(true);
            string jsonContents = settings.ToString(Formatting.Indented);
            File.WriteAllText(settingsPath, jsonContents);
        }

        private static string GetSettingsPath(bool createDirectory)
        {
            string sharedAppDataPath = GetAppDataPath();
            if (createDirectory && !Directory.Exists(sharedAppDataPath))
            {
                Directory.CreateDirectory(sharedAppDataPath);
            }
            return Path.Combine(sharedAppDataPath, "settings.json");
        }

        private static string GetAppDataPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Raltezo",
                "raltezo_sign");
        }
    }
}
