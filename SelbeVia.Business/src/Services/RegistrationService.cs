/*
 * Registers an application code: it asks the signing server for the code's client, copies the
 * client's name, support and CGU into the user settings section, and then raises UserRegistered.
 * The settings are only changed in memory here; no save is made.
 */
using System;
using System.Threading.Tasks;
using SelbeVia.Business.Settings;
using SelbeVia.Communication;
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Business.Services
{
    public class RegistrationService : IRegistrationService
    {
        private readonly ISigningCommunicationService _signingCommunicationService;
        private readonly ISettingsProvider _settingsProvider;

        public event EventHandler UserRegistered;

        public RegistrationService(ISigningCommunicationService signingCommunicationService, ISettingsProvider settingsProvider)
        {
            _signingCommunicationService = signingCommunicationService;
            _settingsProvider = settingsProvider;
        }

        /// <inheritdoc />
        public async Task RegisterUserAsync(string applicationCode)
        {
            // If the server refuses the code, this call throws, so the settings stay unchanged and
            // UserRegistered is not raised.
            var clientInfo = await _signingCommunicationService.GetClientInfoAsync(applicationCode);
            var userSettings = _settingsProvider.GetSettings<UserSettings>();
            userSettings.Name = clientInfo.Name;
            userSettings.Support = clientInfo.Support;
            userSettings.CGU = clientInfo.CGU;
            UserRegistered?.Invoke(this, EventArgs.Empty);
        }
    }
}
