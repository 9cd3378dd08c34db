/*
 * Sends a GET of v1/items whose type parameter comes from Type, which defaults to ROOTS, and reads
 * an ItemDTO collection.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/items?type={Type}")]
    internal class GetRootsRequest: IRequest<CollectionDTO<ItemDTO>>
    {
        [JsonIgnore]
        public string Type { get; set; } = "ROOTS";
    }
}
