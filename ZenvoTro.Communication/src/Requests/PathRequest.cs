/*
 * Sends a GET for the path of the item named by Id on postfiles and reads an ItemDTO collection.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/items/{Id}/path")]
    internal class PathRequest : IRequest<CollectionDTO<ItemDTO>>
    {
        [JsonIgnore]
        public string Id { get; set; }
    }
}
