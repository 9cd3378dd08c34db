/*
 * Holds maximum, used and recycle-bin storage as 64-bit values, so sizes past the int range
 * deserialize without overflow.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class StorageDTO : IDTO
    {
        /// <example>
        /// {
        ///   "maxSpace": 0,
        ///   "usedSpace": 0,
        ///   "recycleBinSize": 0
        /// }
        /// </example>
        
        [JsonProperty("maxSpace")]
        public long MaxSpace { get; set; }

        [JsonProperty("usedSpace")]
        public long UsedSpace { get; set; }

        /// <summary>
        /// A missing property leaves 0.
        /// </summary>
        [JsonProperty("recycleBinSize")]
        public long RecycleBinSize { get; set; }
    }
}
