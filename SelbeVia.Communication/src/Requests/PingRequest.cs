using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    /// <summary>
    /// Answered by the server as soon as it is reachable.
    /// </summary>
    [HttpRequest("GET", "", "api/ping")]
    internal class PingRequest : IRequest
    {
    }
}
