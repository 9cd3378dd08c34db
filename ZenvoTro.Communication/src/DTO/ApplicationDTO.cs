using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// An application published by the server, with its current version.
    /// </summary>
    internal class ApplicationDTO : IDTO
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Read as a 64-bit integer alongside the display string held in Version.
        /// </summary>
        [JsonProperty("versionNumber")]
        public long VersionNumber { get; set; }

        [JsonProperty("moreInfo")]
        public string MoreInfo { get; set; }

        [JsonProperty("downloadLink")]
        public string DownloadLink { get; set; }
    }
}
