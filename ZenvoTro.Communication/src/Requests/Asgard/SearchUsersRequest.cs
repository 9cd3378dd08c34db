/*
 * Sends a GET of contacts on AsgardHome with status=OPEN and size=50 fixed and q.any taken from
 * SearchValue, and reads a CollectionDTO of BasicUserDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.DTO.Asgard;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "AsgardHome", "contacts?status=OPEN&size=50&q.any={SearchValue}")]
    internal class SearchUsersRequest: IRequest<CollectionDTO<BasicUserDTO>>
    {
        [JsonIgnore]
        public string SearchValue { get; set; }
    }
}
