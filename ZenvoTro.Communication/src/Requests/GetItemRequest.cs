/*
 * Sends a GET of v1/items/{Id} on postfiles for a single item and reads an ItemDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/items/{Id}")]
    internal class GetItemRequest : IRequest<ItemDTO>
    {
        [JsonIgnore]
        public string Id { get; set; }
    }
}
