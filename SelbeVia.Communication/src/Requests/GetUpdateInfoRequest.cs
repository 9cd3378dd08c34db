/*
 * Asks whether a newer version exists. The running version fills the version query parameter of
 * the route, and the application code goes in the header.
 */
using Newtonsoft.Json;
using SelbeVia.Communication.DTO;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("GET", "", "api/update?version={Version}")]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    internal class GetUpdateInfoRequest : IRequest<UpdateInfoDTO>
    {
        [JsonIgnore]
        public string ApplicationCode { get; set; }

        [JsonIgnore]
        public string Version { get; set; }
    }
}
