/*
 * Wraps the storage figures, which the JSON nests under the "$storage" property.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class StorageAccountDTO : IDTO
    {
        /// <example>
        /// {
        ///    "$storage": {
        ///      "maxSpace": 0,
        ///      "usedSpace": 0,
        ///      "recycleBinSize": 0
        ///    }
        /// }
        /// </example>

        [JsonProperty("$storage")]
        public StorageDTO Storage { get; set; }
    }
}
