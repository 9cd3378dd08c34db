using System;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Represents settings for user management with OAuth.
    /// </summary>
    [SettingsSection("OAuth")]
    public class OAuthUserSettings : IGlobalSettingsSection
    {
        /// <summary>
        ///   Gets or sets stored access token.
        /// </summary>
        [Protect]
        public string AccessToken { get; set; }

        /// <summary>
        ///   Gets or sets stored refresh token.
        /// </summary>
        [Protect]
        public string RefreshToken { get; set; }

        /// <summary>
        ///   Gets or sets the expiration date in UTC of stored access token.
        /// </summary>
        public DateTime? TokenExpirationDateUtc { get; set; }

        /// <summary>
        ///   Gets or sets the display name used with the account (typically login mail).
        /// </summary>
        public string DisplayName { get; set; }
    }
}
