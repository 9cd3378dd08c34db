using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The token response of the OAuth server (RFC 6749, section 5.1).
    /// </summary>
    internal class OAuthTokenDTO : IDTO
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Null when the response carries no refresh token.
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Lifetime in seconds, e.g. 3600 for one hour.
        /// </summary>
        [JsonProperty("expires_in")]
        public double ExpiresIn { get; set; }
    }
}
