using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// A missing isCritical key reads as false, so an update counts as non-critical by default.
    /// </summary>
    internal class UpdateInfoDTO : ApplicationDTO
    {
        /// <example>
        /// {
        ///   "version": "string",
        ///   "versionNumber": 0,
        ///   "moreInfo": "string",
        ///   "downloadLink": "string",
        ///   "isCritical": true
        /// }
        /// </example>

        [JsonProperty("isCritical")]
        public bool IsCritical { get; set; }
    }
}
