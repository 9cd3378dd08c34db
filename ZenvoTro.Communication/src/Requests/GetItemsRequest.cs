/*
 * Fetches several items in one POST whose JSON body carries the Ids array under "ids", and reads
 * an ItemDTO collection.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("POST", "postfiles", "v1/items", HandleRequestPropertiesAs.Body)]
    internal class GetItemsRequest : IRequest<CollectionDTO<ItemDTO>>
    {
        [JsonProperty("ids")]
        public string[] Ids { get; set; }
    }
}
