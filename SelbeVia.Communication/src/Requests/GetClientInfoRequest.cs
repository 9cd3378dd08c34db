/*
 * Reads the client an application code belongs to. The code is ignored in JSON and is sent only in
 * the X-Application-Code header.
 */
using Newtonsoft.Json;
using SelbeVia.Core.Business;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("GET", "", "api/application")]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    internal class GetClientInfoRequest : IRequest<ClientInfo>
    {
        [JsonIgnore]
        public string ApplicationCode { get; set; }
    }
}
