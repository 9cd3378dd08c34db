/*
 * Writes the NeverUpdate flag from the setup values into the Update section of the settings file,
 * keeping that section's other keys. If the settings file cannot be loaded, the failure is logged
 * and the file is rebuilt from an empty object. Write failures are not caught; otherwise the
 * method always returns 0.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ZenvoTro.SetupActions
{
    public static class NeverUpdateService
    {
        public static int SetNeverUpdate(SetupInfo setupInfo, ISetupActionsLogger logger)
        {
            bool neverUpdate = setupInfo.NeverUpdate;
            logger.Log($"setting neverUpdate parameter to {neverUpdate} in settings");
            var settingsHelper = new SettingsHelper(new SettingsPathInfos(setupInfo));
            JObject jsonSettings = new JObject();
            try
            {
                jsonSettings = settingsHelper.LoadSettings();
            }
            catch (Exception ex)
            {
                logger.Log(ex.Message);
            }

            var neverUpdateObject = new JObject
            {
                ["NeverUpdate"] = neverUpdate
            };
            // SelectToken gives null when there is no Update key, and the as-cast gives null when
            // Update is not an object; both cases take the branch that merges a new section into
            // the root.
            var updateSection = jsonSettings.SelectToken("Update") as JObject;
            if (updateSection == null)
            {
                var setSettingsNeverUpdate = new JObject
                {
                    ["Update"] = new JObject { ["NeverUpdate"] = neverUpdate }
                };

                jsonSettings.Merge(setSettingsNeverUpdate);
            }
            else
            {
                JsonMergeSettings mergeSettings = new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Merge };
                updateSection.Merge(neverUpdateObject, mergeSettings);
            }

            settingsHelper.WriteSettings(jsonSettings);
            return 0;
        }
    }
}
