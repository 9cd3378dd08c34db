/*
 * Sends a GET for events of the given Type since the Since value on postfiles and reads a
 * CollectionDTO of the caller's IDTO type T.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/events/{Type}?since={Since}&wait={WaitString}")]
    internal class GetEventsSinceRequest<T> : IRequest<CollectionDTO<T>>
        where T: IDTO
    {
        [JsonIgnore]
        public string Type { get; set; }

        [JsonIgnore]
        public string Since { get; set; }

        [JsonIgnore]
        public bool Wait { get; set; } = false;

        /// <summary>
        /// bool.ToString would give True or False, so the flag is mapped to lowercase text. With
        /// Wait left at its default false, the query reads wait=false.
        /// </summary>
        [JsonIgnore]
        public string WaitString => Wait ? "true" : "false";
    }
}
