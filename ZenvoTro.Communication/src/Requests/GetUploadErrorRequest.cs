/*
 * Sends a GET for the error recorded for the upload named by UploadId on postfiles and reads an
 * ErrorDTO.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("GET", "postfiles", "v1/items/upload-error/{UploadId}")]
    internal class GetUploadErrorRequest : IRequest<ErrorDTO>
    {
        [JsonIgnore]
        public string UploadId { get; set; }
    }
}
