/*
 * Carries the versioning mode, read from the JSON mode property.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class VersioningOptionsDTO : IDTO
    {
        [JsonProperty("mode")]
        public VersioningModeDTO Mode { get; set; }
    }
}
