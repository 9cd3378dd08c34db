/*
 * Sends a GET for the folder tree of ItemId on postfiles and reads a CollectionDTO of ItemDTO;
 * ItemId fills only the path.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/items/{ItemId}/folder-tree")]
    internal class FolderTreeRequest : IRequest<CollectionDTO<ItemDTO>>
    {
        [JsonIgnore]
        public string ItemId { get; set; }
    }
}
