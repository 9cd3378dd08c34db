/*
 * Cancels a collect by a POST to its cancel route. The application code and certificate go in
 * headers, and the server answers with the collect's status.
 */
using SelbeVia.Core.Business;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("POST", "", "api/collects/{CollectId}/cancel")]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    [HttpHeader("X-User-Certificate", "{UserCertificate}")]
    internal class CancelCollectRequest : CollectRequestBase, IRequest<CollectStatusInfo>
    {
    }
}
