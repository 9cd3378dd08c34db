/*
 * Sends a bodiless GET of noop on the PublicAuth base and expects no typed result.
 */
using System.Net.Http;

namespace ZenvoTro.Communication.Requests.Asgard
{
    [HttpRequest("GET", "PublicAuth", "noop")]
    internal class TestServerRequest: IRequest
    {
    }
}
