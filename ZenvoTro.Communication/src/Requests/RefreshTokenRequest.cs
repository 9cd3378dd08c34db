/*
 * Sends a bodiless POST to items/tokens/refresh on postfiles with no typed result.
 */
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("POST", "postfiles", "items/tokens/refresh")]
    internal class RefreshTokenRequest : IRequest
    {
    }
}
