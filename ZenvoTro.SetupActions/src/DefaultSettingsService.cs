/*
 * Fills in the server section of the settings file during setup, but only where it lacks a usable
 * value. The static entry point builds the settings location from the setup values, runs the
 * instance method and maps its result to an exit code. The instance method checks the supplied
 * host and workspace and loads the existing JSON through SettingsHelper. It then replaces only an
 * invalid Workspace or ServerUrl and writes the file back only when something changed.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Configuration;
using NString;

namespace ZenvoTro.SetupActions
{
    public class DefaultSettingsService
    {
        private readonly ISetupActionsLogger _logger;

        private readonly SettingsHelper _settingsHelper;

        public DefaultSettingsService(ISetupActionsLogger logger, SettingsPathInfos settingsPathInfo)
        {
            _logger = logger;

            _settingsHelper = new SettingsHelper(settingsPathInfo);
        }

        /// <summary>
        /// A value is valid when it has non-whitespace text and does not match the wildcard
        /// "@{*}@", so "@{Workspace}@" fails just like an empty value.
        /// </summary>
        private bool IsWorkspaceOrServerValid(string workspaceOrServer)
        {
            return !string.IsNullOrWhiteSpace(workspaceOrServer) && !workspaceOrServer.MatchesWildcard("@{*}@", true);
        }

        public bool WriteDefaultSettings(SetupInfo setupInfo)
        {
            if (!IsWorkspaceOrServerValid(setupInfo.ServerHostName) || !IsWorkspaceOrServerValid(setupInfo.Workspace))
            {
                _logger.Log($"Won't write default settings since the default server {setupInfo.ServerHostName} or workspace {setupInfo.Workspace} is not valid");
                return false;
            }

            // Any load failure leaves this empty object in place, so a file written later holds
            // only the Server section.
            JObject jsonSettings = new JObject();
            try
            {
                jsonSettings = _settingsHelper.LoadSettings();
                _logger.Log("Settings initialized from previous settings");
            }
            catch (DirectoryNotFoundException)
            {
                _logger.Log("Settings file not found");
            }
            catch (FileNotFoundException)
            {
                _logger.Log("Settings file not found");
            }
            catch (Exception ex)
            {
                _logger.Log("Unable to find/read existing settings");
                _logger.Log(ex.ToString());
            }

            // A missing Server section yields a new ServerSettings instead of a null.
            ServerSettings serverSettings = jsonSettings[nameof(ConfigurationManager.Server)]?.ToObject<ServerSettings>(_settingsHelper.Serializer) ?? new ServerSettings();

            var hasSettingsBeenChanged = false;
            // Existing valid values win: setup values fill only a workspace or URL that is missing
            // or invalid.
            if (!IsWorkspaceOrServerValid(serverSettings.Workspace))
            {
                serverSettings.Workspace = setupInfo.Workspace;
                hasSettingsBeenChanged = true;
            }

            if (!IsWorkspaceOrServerValid(serverSettings.ServerUrl))
            {
                serverSettings.ServerUrl = ServerUrlBuilder.BuildServerUrl(setupInfo.ServerHostName);
                hasSettingsBeenChanged = true;
            }

            // The section is put back every time, but it reaches disk only when a field was
            // replaced.
            jsonSettings[nameof(ConfigurationManager.Server)] = JObject.FromObject(serverSettings, _settingsHelper.Serializer);

            if (hasSettingsBeenChanged)
            {
                _settingsHelper.WriteSettings(jsonSettings);
            }

            return hasSettingsBeenChanged;
        }

        /// <summary>
        /// Returns 0 when settings were written, and -1 when nothing changed or an exception was
        /// thrown; exceptions are logged here, not rethrown.
        /// </summary>
        public static int WriteDefaultSettings(SetupInfo setupInfo, ISetupActionsLogger logger)
        {
            try
            {
                logger.Log("DefaultSettingsService initializing");

                DefaultSettingsService defaultSettingsService = new DefaultSettingsService(logger, new SettingsPathInfos(setupInfo));

                var hasSettingsBeenChanged = defaultSettingsService.WriteDefaultSettings(setupInfo);

                logger.Log($"DefaultSettingsService exiting without error - Has written default settings ? {hasSettingsBeenChanged}");
                return hasSettingsBeenChanged ? 0 : -1;
            }
            catch (Exception ex)
            {
                logger.Log("Error while writing default settings: " + ex);
            }
            return -1;
        }
    }
}
