/*
 * Sends a GET of groups on AsgardHome, with size=100 fixed in the query, and reads a CollectionDTO
 * of UserGroupDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using ZenvoTro.Communication.DTO.Asgard;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "AsgardHome", "groups?size=100")]
    internal class GetUserGroupsRequest: IRequest<CollectionDTO<UserGroupDTO>>
    {
    }
}
