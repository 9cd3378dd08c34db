/*
 * Sends a GET of v1/io/items/{Id} on postfiles and expects no typed response body.
 */
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/io/items/{Id}")]
    internal class DownloadItemRequest : IRequest
    {
        /// <summary>
        /// Required.Always makes Newtonsoft reject a null Id when serializing.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }
    }
}
