/*
 * Sends a GET of applications on postfiles with platform=PC fixed in the query and reads
 * ApplicationDTO entries.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "applications?platform=PC")]
    internal class GetApplicationsRequest : IRequest<CollectionDTO<ApplicationDTO>>
    {
    }
}
