/*
 * Sends a GET of contacts/{UserId} on AsgardHome and reads a DetailedUserDTO; the UserId property
 * fills the placeholder.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO.Asgard;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "AsgardHome", "contacts/{UserId}")]
    internal class GetDetailedUserRequest: IRequest<DetailedUserDTO>
    {
        public string UserId { get; set; }
    }
}
