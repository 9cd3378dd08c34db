using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests
{
    /// <summary>
    /// Request to resume uploading a file
    /// </summary>
    [HttpRequest("PUT", "postfiles", "v1/io/items/{Id}?offset={Offset}")]
    [HttpHeader(RestHeaders.LastModificationDate, "{ModificationDateUtc:yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffK}")]
    [HttpHeader(RestHeaders.UploadId, "{UploadId}")]
    internal class ResumeUploadRequest : IRequest<ItemDTO>
    {
        /// <summary>
        /// Every property is ignored for JSON, so none enters a body or the query merge; the values
        /// travel only through the route and headers.
        /// </summary>
        [JsonIgnore]
        public string Id { get; set; }

        /// <summary>
        /// The route template itself places offset in the query string.
        /// </summary>
        [JsonIgnore]
        public long? Offset { get; set; }

        /// <summary>
        /// Gets or sets the modification date (UTC)
        /// when the item is created or updated, to restore the modification date on the client side.
        /// </summary>
        [JsonIgnore]
        public DateTime? ModificationDateUtc { get; set; }

        [JsonIgnore]
        public Guid UploadId { get; set; }
    }
}
