/*
 * Sends a GET for the last event tag of the given event Type on postfiles and reads a
 * LastEventTagDTO.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/events/{Type}/lastTag")]
    internal class GetLastEventTagRequest : IRequest<LastEventTagDTO>
    {
        [JsonIgnore]
        public string Type { get; set; }
    }
}
