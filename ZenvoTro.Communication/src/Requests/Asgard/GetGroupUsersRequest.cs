/*
 * Sends a GET for the contacts of the group named by GroupId on AsgardHome, with size=100 fixed in
 * the query, and reads a CollectionDTO of BasicUserDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.DTO.Asgard;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "AsgardHome", "groups/{GroupId}/contacts?size=100")]
    internal class GetGroupUsersRequest: IRequest<CollectionDTO<BasicUserDTO>>
    {
        [JsonIgnore]
        public string GroupId { get; set; }
    }
}
