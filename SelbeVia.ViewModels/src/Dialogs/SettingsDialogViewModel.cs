/*
 * Edits the application's proxy configuration: OnLoad copies the stored proxy profile into
 * bindable fields, and the OK button's command writes them back. Saving replaces the stored
 * profile list with one freshly built profile, or clears it when the proxy is off. It then
 * persists the settings, notifies listeners and tests the signing connection. If that test fails
 * while a proxy is selected, the previous profile is restored, saved and announced again, and the
 * dialog stays open; on success it closes with true. Cancel carries a false dialog result and goes
 * through none of this.
 */
namespace SelbeVia.ViewModels.Dialogs
{
    using NString;
    using SelbeVia.Communication;
    using ZenvoTro.Mvvm;
    using SelbeVia.ViewModels.Services;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using ZenvoTro.Core.Business;
    using ZenvoTro.Core.Logging;
    using ZenvoTro.Core.Configuration;
    using SelbeVia.Core.Settings;
    using ZenvoTro.Core.Communication;

    public class SettingsDialogViewModel : DialogViewModelBase
    {


        #region private fields

        /// <summary>
        /// Gives access to the ServerSettings that hold the proxy profiles, and persists them.
        /// </summary>
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Announces saved network settings; called after every save, the rollback save included.
        /// </summary>
        private readonly INetworkAppSettingsChangeNotifier _networkAppSettingsChangeNotifier;
        /// <summary>
        /// Its CheckConnectionAsync result decides whether new proxy settings are kept.
        /// </summary>
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly IDialogService _dialogService;

        #endregion

        #region private bindable fields

        /// <summary>
        /// Bindable copies of the proxy profile fields; they reach the stored settings only when OK
        /// runs.
        /// </summary>
        private bool _useProxy;
        private string _proxyAddress;
        private int _proxyPort;
        private string _proxyDomain;
        private string _proxyUsername;
        private string _proxyPassword;

        #endregion 
        #region Constructor

        public SettingsDialogViewModel(
    ISettingsProvider settingsProvider,
    INetworkAppSettingsChangeNotifier networkAppSettingsChangeNotifier,
    ISigningCommunicationService signingCommunicationService,
    IDialogService dialogService)
        { 
            _settingsProvider = settingsProvider;
            _networkAppSettingsChangeNotifier = networkAppSettingsChangeNotifier;
            _signingCommunicationService = signingCommunicationService;
            _dialogService = dialogService;

            // OK has no DialogResult and runs OkCommand instead, so closing depends on
            // ChangeSettingsAsync calling OnCloseRequested(true).
            DialogButton buttonOk = new DialogButton { DialogResult = null, IsDefault = true, Text = Localization.Strings.OkDialogButton, Command = OkCommand };
            DialogButton buttonCancel = new DialogButton { DialogResult = false, IsCancel = true, Text = Localization.Strings.CancelDialogButton };

            RightButtons.Add(buttonOk);
            RightButtons.Add(buttonCancel);
        }

        public ICommand OkCommand
        {
            // Each read builds a new command; the constructor reads it once for the OK button, and
            // its can-execute is always true.
            get { return new AsyncDelegateCommand(async () => await ChangeSettingsAsync(), () => { return true; }); }
        }

        #endregion
        #region public properties

        public override string WindowAutomationId { get; }
        #endregion

        #region DialogViewModelBase implementation

        /// <summary>
        /// A profile counts as the active proxy only when its Guid equals
        /// ServerSettings.ProxyProfile. A null Profiles list or no match gives UseProxy false and
        /// leaves the other proxy fields at whatever they held. SingleOrDefault throws if two
        /// profiles share that Guid.
        /// </summary>
        public override void OnLoad()
        {
            base.OnLoad();

            Title = Localization.Strings.SettingsDialogTitle;

            ServerSettings serverSettings = _settingsProvider.GetSettings<ServerSettings>();
            SignSettings signSettings = _settingsProvider.GetSettings<SignSettings>();

            ProxyProfile proxyProfile = serverSettings.Profiles?.SingleOrDefault(s => s.Guid == serverSettings.ProxyProfile);

            UseProxy = proxyProfile != null;

            if (UseProxy)
            {
                ProxyAddress = proxyProfile.HostName;
                ProxyPort = proxyProfile.Port;
                ProxyDomain = proxyProfile.Domain;
                ProxyUsername = proxyProfile.UserName;
                ProxyPassword = proxyProfile.Password;
            }


        }

        /// <summary>
        /// Example: no proxy is stored, and the user turns the proxy on with an unreachable host. A
        /// new profile is saved and announced, and CheckConnectionAsync returns false. The error is
        /// shown, Profiles and ProxyProfile go back to null, that state is saved and announced, and
        /// the dialog stays open. With UseProxy off, a failed check is ignored and the dialog
        /// closes.
        /// </summary>
        private async Task ChangeSettingsAsync()
        {
            try
            {
                SignSettings signSettings = _settingsProvider.GetSettings<SignSettings>();
                var serverSettings = _settingsProvider.GetSettings<ServerSettings>();
                // The current profile is looked up exactly as in OnLoad, before anything is
                // changed.
                var proxyProfile = serverSettings.Profiles?.SingleOrDefault(s => s.Guid == serverSettings.ProxyProfile);

                var tempUseProxy = proxyProfile != null;
                ProxyProfile tempProfil = null;
                if (proxyProfile != null)
                {
                    // Kept as tempProfil so the previous proxy can be put back if the new one
                    // fails the connection check.
                    tempProfil = new ProxyProfile(proxyProfile);
                }

                if (UseProxy)
                {
                    // Every save with the proxy on creates a profile with a new Guid, even when
                    // the entered values are unchanged.
                    Guid proxyProfileId = Guid.NewGuid();
                    // Authentication type is fixed to NTLM and the profile is flagged as the
                    // server proxy; neither is bound to the view.
                    var ProxyProfil = new ProxyProfile()
                    {
                        HostName = ProxyAddress,
                        Port = ProxyPort,
                        Domain = ProxyDomain,
                        UserName = ProxyUsername,
                        Password = ProxyPassword,
                        Guid = proxyProfileId,
                        AuthenticationType = AuthenticationType.Ntlm,
                        IsServerProxy = true
                    };

                    // The whole list is replaced, so any other profiles stored in ServerSettings
                    // are dropped.
                    serverSettings.Profiles = new List<ProxyProfile>
                    {
                        ProxyProfil
                    };
                    serverSettings.ProxyProfile = ProxyProfil.Guid;
                }
                else
                {
                    serverSettings.Profiles = null;
                    serverSettings.ProxyProfile = null;
                }

                await _settingsProvider.SaveAsync();

                await _networkAppSettingsChangeNotifier.RaiseChangedAsync(this);

                // CheckConnectionAsync runs even when UseProxy is false, but only a failure with a
                // proxy chosen triggers the rollback.
                if (!await _signingCommunicationService.CheckConnectionAsync() && UseProxy)
                {
                    _dialogService.ShowMessage(Localization.Strings.ConnectionProxyError,
                        Localization.Strings.SettingsDialogTitle,
                        MessageDialogType.Error);
                    // tempUseProxy and tempProfil come from the same lookup, so when tempUseProxy
                    // is true, tempProfil is set too.
                    if (tempUseProxy)
                    {
                        if (tempProfil != null)
                            serverSettings.Profiles = new List<ProxyProfile> { tempProfil };
                        serverSettings.ProxyProfile = tempProfil?.Guid;
                    }
                    else
                    {
                        serverSettings.Profiles = null;
                        serverSettings.ProxyProfile = null;
                    }

                    
                    // The restored settings are saved and announced just like the new ones, and
                    // the return skips OnCloseRequested.
                    await _settingsProvider.SaveAsync();

                    await _networkAppSettingsChangeNotifier.RaiseChangedAsync(this);
                    return;
                }
            }
            catch (Exception)
            {
                // Any exception from building, saving, notifying or checking lands here; the proxy
                // error is shown and the dialog stays open.
                _dialogService.ShowMessage(Localization.Strings.ConnectionProxyError,
                                            Localization.Strings.SettingsDialogTitle,
                                            MessageDialogType.Error);
                return;
            }

            this.OnCloseRequested(true);
        }

        /// <summary>
        /// Tests writability by creating tmpFile.txt in the directory, writing one byte and
        /// deleting the file; it returns true only when every step succeeds. It returns false for a
        /// missing directory, and also when tmpFile.txt already exists, because FileMode.CreateNew
        /// then throws.
        /// </summary>
        private static bool HasWritePermissionOnDirectory(string directory)
        {
            bool hasPermission = false;
            string tempFileName = Path.Combine(directory, "tmpFile.txt");

            if (!Directory.Exists(directory))
            {
                return false;
            }

            try
            {
                using (var fileStream = new FileStream(tempFileName, FileMode.CreateNew, FileAccess.Write))
                {
                    fileStream.WriteByte(0xff);
                }

                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                    hasPermission = true;
                }
            }
            catch (Exception)
            {
                hasPermission = false;
            }

            return hasPermission;

        }

        #endregion

        #region Bindable properties
        public bool UseProxy
        {
            get
            {
                return this._useProxy;
            }
            set
            {
                this.Set(ref this._useProxy, value);
            }
        }

        public string ProxyAddress
        {
            get
            {
                return this._proxyAddress;
            }
            set
            {
                this.Set(ref this._proxyAddress, value);
            }
        }

        public int ProxyPort
        {
            get
            {
                return this._proxyPort;
            }
            set
            {
                this.Set(ref this._proxyPort, value);
            }
        }
        public string ProxyDomain
        {
            get
            {
                return this._proxyDomain;
            }
            set
            {
                this.Set(ref this._proxyDomain, value);
            }
        }

        public string ProxyUsername
        {
            get
            {
                return this._proxyUsername;
            }
            set
            {
                this.Set(ref this._proxyUsername, value);
            }
        }

        public string ProxyPassword
        {
            get
            {
                return this._proxyPassword;
            }
            set
            {
                this.Set(ref this._proxyPassword, value);
            }
        }
        #endregion

    }
}
