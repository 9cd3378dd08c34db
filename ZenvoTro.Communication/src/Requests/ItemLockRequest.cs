/*
 * Sends a PATCH of one item, with Id only in the path and the body holding "lock", and reads an
 * ItemDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("PATCH", "postfiles", "v1/items/{Id}", HandleRequestPropertiesAs.Body)]
    internal class ItemLockRequest : IRequest<ItemDTO>
    {
        [JsonIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Lock has no Ignore setting, so false is still written to the body.
        /// </summary>
        [JsonProperty("lock")]
        public bool Lock { get; set; }
    }
}
