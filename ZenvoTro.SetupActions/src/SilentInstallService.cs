/*
 * Builds the application settings for a silent install and writes them to disk.
 * GenerateSettingsObject starts from the previously saved settings if they can be loaded,
 * otherwise from an empty object. It overlays command-line SetupInfo values onto the "Server"
 * section, then lets an optional callback transform the result before SettingsHelper writes it.
 * The static WriteSilentInstallSettings wraps the whole run, logging progress and returning 0 or
 * -1 instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using NString;
using System;
using System.Linq;
using System.Net;

namespace ZenvoTro.SetupActions
{
    public class SilentInstallService
    {
        private readonly ISetupActionsLogger _logger;
        private readonly SettingsHelper _settingsHelper;
        private readonly SystemProxyHelper _sysProxyHelper;

        /// <summary>
        /// SettingsPathInfos controls where SettingsHelper loads and writes the settings; the
        /// logger is shared with SystemProxyHelper.
        /// </summary>
        public SilentInstallService(ISetupActionsLogger logger, SettingsPathInfos settingsPathInfos)
        {
            _logger = logger;
            _sysProxyHelper = new SystemProxyHelper(logger);
            _settingsHelper = new SettingsHelper(settingsPathInfos);
        }

        public void GenerateSettings(SetupInfo setupInfo, Func<JObject, JObject> transformSettings = null)
        {
            _logger.Log("GenerateSettings from command line");

            var procSettings = GenerateSettingsObject(setupInfo);
            // A null callback, or a callback that returns null, falls back to the untransformed
            // settings, so something is always written.
            var settings = transformSettings?.Invoke(procSettings) ?? procSettings;

            _settingsHelper.WriteSettings(settings);
        }

        /// <summary>
        /// Only the "Server" key is rebuilt, so any other top-level keys from the loaded file are
        /// kept as they were.
        /// </summary>
        private JObject GenerateSettingsObject(SetupInfo setupInfo)
        {
            var settings = new JObject();

            // Try to load the previously generated settings file, to update with provided command-line arguments.
            // If setup is being executed for a fresh installation, this may fail to find/load the settings,
            // and a new settings file is generated.
            try
            {
                // If loading throws, settings stays the empty JObject created above, and every
                // value then comes from SetupInfo or the ServerSettings defaults.
                settings = new JObject(_settingsHelper.LoadSettings());
                _logger.Log("Settings initialized from previous settings");
            }
            catch (Exception ex)
            {
                _logger.Log("Unable to find/read existing settings");
                _logger.Log(ex.ToString());
            }

            // The same Serializer is used here and when writing back, so property names round-trip
            // unchanged; a missing "Server" key yields default ServerSettings.
            var serverSettings = settings["Server"]?.ToObject<ServerSettings>(_settingsHelper.Serializer) ?? new ServerSettings();

            // Null, empty or whitespace-only arguments leave the previously stored value
            // untouched; the same rule holds for the other string checks below.
            if (!setupInfo.Workspace.IsNullOrWhiteSpace())
            {
                serverSettings.Workspace = setupInfo.Workspace;
            }

            if (!setupInfo.ServerHostName.IsNullOrWhiteSpace())
            {
                serverSettings.ServerUrl = ServerUrlBuilder.BuildServerUrl(setupInfo.ServerHostName);
            }

            // Either a host name or a script is enough to create a proxy profile.
            if (!setupInfo.ProxyHostName.IsNullOrWhiteSpace() || !setupInfo.ProxyScript.IsNullOrWhiteSpace())
            {
                // Unknown is mapped to Deduced, so a stored profile never carries Unknown.
                var authenticationType = setupInfo.ProxyAuthType == AuthenticationType.Unknown ? AuthenticationType.Deduced : setupInfo.ProxyAuthType;

                // IsServerProxy is true only when no script is given; the password is stored
                // protected, and an empty password is stored as null.
                var profile = new ProxyProfile
                {
                    Guid = Guid.NewGuid(),
                    IsServerProxy = setupInfo.ProxyScript.IsNullOrEmpty(),
                    HostName = setupInfo.ProxyHostName,
                    Port = setupInfo.ProxyPort,
                    Script = setupInfo.ProxyScript,
                    Name = setupInfo.ProxyName,
                    AuthenticationType = authenticationType,
                    Domain = setupInfo.ProxyDomain,
                    UserName = setupInfo.ProxyUserName,
                    Password = setupInfo.ProxyPassword.IsNullOrEmpty() ? null : PasswordHelper.Protect(setupInfo.ProxyPassword)
                };

                // Any existing profile list is replaced by this single profile, which becomes the
                // active one through its Guid.
                serverSettings.Profiles = new System.Collections.Generic.List<ProxyProfile> { profile };
                serverSettings.ProxyProfile = profile.Guid;
            }

            if (!setupInfo.SysProxyInfo.IsNullOrEmpty())
            {
                // TryParse returns false both for an invalid URI and for a URI without user name
                // and password, and then nothing here changes.
                if (_sysProxyHelper.TryParse(setupInfo.SysProxyInfo, out Uri sysProxyUri, out NetworkCredential credentials))
                {
                    var spc = serverSettings.SystemProxyCredentials?.FirstOrDefault(spc => Equals(spc?.Uri, sysProxyUri));
                    if (spc == null)
                    {
                        // The list may be null in older settings, so it is created only when
                        // needed.
                        serverSettings.SystemProxyCredentials ??= new();
                        serverSettings.SystemProxyCredentials.Add(
                            new SystemProxyCredentials
                            {
                                Uri = sysProxyUri,
                                UserName = credentials.UserName,
                                Password = PasswordHelper.Protect(credentials.Password),
                                Domain = credentials.Domain
                            });
                    }
                    else
                    {
                        // An entry for the same URI is updated in place rather than duplicated.
                        spc.UserName = credentials.UserName;
                        spc.Password = PasswordHelper.Protect(credentials.Password);
                        spc.Domain = credentials.Domain;
                    }
                }
                else
                {
                    _logger.Log("Failed to parse system proxy information from string");
                }
            }

            // Nullable, so the stored value changes only when the argument was given.
            if (setupInfo.DisableExpect100Continue.HasValue)
                serverSettings.DisableExpect100Continue = setupInfo.DisableExpect100Continue.Value;

            // Serializes the merged ServerSettings and replaces the whole "Server" section.
            settings["Server"] = JObject.FromObject(serverSettings, _settingsHelper.Serializer);

            return settings;
        }
        
        /// <summary>
        /// Returns 0 on success and -1 when any exception occurs; the exception text goes to the
        /// logger instead of propagating.
        /// </summary>
        public static int WriteSilentInstallSettings(
            SetupInfo setupInfo,
            ISetupActionsLogger logger,
            Func<JObject, JObject> transformSettings = null)
        {
            try
            {
                logger.Log("SilentInstallService initializing");
                // The settings location is derived from the same SetupInfo that supplies the
                // values.
                var silentInstallService = new SilentInstallService(logger, new SettingsPathInfos(setupInfo));
                silentInstallService.GenerateSettings(setupInfo, transformSettings);
                logger.Log("SilentInstallService exiting without error");
                return 0;
            }
            catch (Exception ex)
            {
                logger.Log($"Error while writing silent install settings: {ex}");
            }

            return -1;
        }
    }
}
