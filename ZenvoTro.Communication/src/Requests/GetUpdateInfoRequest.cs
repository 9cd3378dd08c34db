/*
 * Sends a GET for update information of the application given by Code on postfiles and reads an
 * UpdateInfoDTO.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "applications/{Code}/update")]
    internal class GetUpdateInfoRequest: IRequest<UpdateInfoDTO>
    {
        [JsonIgnore]
        public string Code { get; set; }
    }
}
