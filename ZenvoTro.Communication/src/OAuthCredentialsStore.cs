/*
 * Stores OAuth credentials in the OAuthUserSettings section of the settings provider. Reading
 * builds an OAuthCredentials object from that section. Saving and clearing both overwrite its four
 * fields, persist the settings and then raise CredentialsChanged.
 */
using System;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Keeps the OAuth credentials in the <see cref="OAuthUserSettings"/> section of the settings.
    /// </summary>
    public class OAuthCredentialsStore : IOAuthCredentialsStore
    {
        private readonly ISettingsProvider _settingsProvider;

        public OAuthCredentialsStore(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <inheritdoc />
        public event EventHandler CredentialsChanged;

        /// <inheritdoc />
        public OAuthCredentials GetCredentials()
        {
            OAuthUserSettings settings = _settingsProvider.GetSettings<OAuthUserSettings>();
            // Returns null only when both tokens are missing; a refresh token with no access token
            // still yields credentials.
            if (settings.AccessToken == null && settings.RefreshToken == null)
            {
                return null;
            }

            // A missing expiration date becomes DateTime.MinValue, the earliest value a DateTime
            // can hold.
            return new OAuthCredentials(settings.AccessToken, settings.RefreshToken, settings.TokenExpirationDateUtc ?? DateTime.MinValue, settings.DisplayName);
        }

        /// <inheritdoc />
        public Task SaveCredentialsAsync(OAuthCredentials credentials)
        {
            // Passing null stores null in every field, the same result as ClearCredentialsAsync.
            return StoreAsync(credentials?.AccessToken, credentials?.RefreshToken, credentials?.TokenExpirationDateUtc, credentials?.DisplayName);
        }

        /// <inheritdoc />
        public Task ClearCredentialsAsync()
        {
            return StoreAsync(null, null, null, null);
        }

        private async Task StoreAsync(string accessToken, string refreshToken, DateTime? expirationDateUtc, string displayName)
        {
            OAuthUserSettings settings = _settingsProvider.GetSettings<OAuthUserSettings>();
            settings.AccessToken = accessToken;
            settings.RefreshToken = refreshToken;
            settings.TokenExpirationDateUtc = expirationDateUtc;
            settings.DisplayName = displayName;
            // The event is raised only after SaveAsync completes. If saving throws, no event is
            // raised, even though the in-memory settings already hold the new values.
            await _settingsProvider.SaveAsync();
            CredentialsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
