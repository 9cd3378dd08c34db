/*
 * Deserializes one flag telling whether users may disable the watermark.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class WatermarkOptionsDTO : IDTO
    {
        [JsonProperty("canUserDisableWatermark")]
        public bool CanUserDisableWatermark { get; set; }
    }
}
