using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// A collection of items returned by a server.
    /// </summary>
    public class CollectionDTO<TItemDTO> : IDTO
        where TItemDTO : IDTO
    {
        /// <summary>
        /// The items arrive under the JSON key "$collection"; the property stays null when that key
        /// is missing.
        /// </summary>
        [JsonProperty("$collection")]
        public IReadOnlyList<TItemDTO> Items { get; set; }
    }
}
