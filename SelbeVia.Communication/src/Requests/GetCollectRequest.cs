/*
 * Reads a collect's contents with a GET on its route, using the base class's header values. The
 * answer is a CollectDataDTO.
 */
using SelbeVia.Communication.DTO;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("GET", "", "api/collects/{CollectId}")]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    [HttpHeader("X-User-Certificate", "{UserCertificate}")]
    internal class GetCollectRequest : CollectRequestBase, IRequest<CollectDataDTO>
    {
    }
}
