/*
 * Reads only a collect's status with a GET on api/collects/{id}/status. The server answers with a
 * CollectStatusInfo.
 */
using SelbeVia.Core.Business;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("GET", "", "api/collects/{CollectId}/status")]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    [HttpHeader("X-User-Certificate", "{UserCertificate}")]
    internal class GetCollectStatusRequest : CollectRequestBase, IRequest<CollectStatusInfo>
    {
    }
}
