using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// The error response of the OAuth server (RFC 6749, section 5.2).
    /// </summary>
    internal class OAuthErrorDTO : IDTO
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// This field is optional, so it is null when the server sends only the error code.
        /// </summary>
        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
