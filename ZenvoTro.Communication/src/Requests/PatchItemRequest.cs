/*
 * Sends a PATCH of the item named by Id, with a JSON body of name and parentId, and reads the
 * resulting ItemDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("PATCH", "postfiles", "v1/items/{Id}", HandleRequestPropertiesAs.Body)]
    internal class PatchItemRequest : IRequest<ItemDTO>
    {
        [JsonIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Null fields are left out of the body. For example, setting only Name sends just "name",
        /// and parentId is not written.
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("parentId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ParentId { get; set; }

    }
}
