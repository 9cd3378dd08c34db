using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    /// <summary>
    /// Revokes the current authentication token, removing all of its permissions.
    /// </summary>
    [HttpRequest("DELETE", "postfiles", "items/tokens/current")]
    public class RevokeCurrentTokenRequest : IRequest
    {
    }
}
