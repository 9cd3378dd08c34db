/*
 * Sends a GET of users/me on postfiles rather than AsgardHome and reads a LegacyUserIdDTO.
 */
using ZenvoTro.Communication.DTO;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "users/me")]
    internal class GetLegacyUserIdRequest : IRequest<LegacyUserIdDTO>
    {
    }
}
