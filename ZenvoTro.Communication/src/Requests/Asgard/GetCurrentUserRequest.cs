/*
 * Sends a GET of users/me on the AsgardHome base and reads a DetailedUserDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO.Asgard;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "AsgardHome", "users/me")]
    internal class GetCurrentUserRequest: IRequest<DetailedUserDTO>
    {
    }
}
