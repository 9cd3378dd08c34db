/*
 * Sends a DELETE of v1/trash on postfiles with no parameters and no typed result.
 */
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("DELETE", "postfiles", "v1/trash")]
    internal class EmptyTrashRequest : IRequest
    {
    }
}
