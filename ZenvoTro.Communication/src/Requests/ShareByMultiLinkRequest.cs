/*
 * Sends a POST to v1/sharings but labels the body with its own multilink content type, which sets
 * it apart from the other sharing requests on that path. The result reads as a ShareMultiLinkDTO.
 */
using System.Collections.Generic;
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("POST", "postfiles", "v1/sharings", HandleRequestPropertiesAs.Body)]
    [HttpContentType("application/vnd.raltezo.api.sharing.multilink+json")]
    internal class ShareByMultiLinkRequest : IRequest<ShareMultiLinkDTO>
    {
        [JsonProperty("itemIds")]
        public IList<string> ItemIds { get; set; }

        [JsonProperty("recipients")]
        public IList<ShareRecipientDTO> Recipients { get; set; }

        /// <summary>
        /// Reuses the link options type and is left out when null.
        /// </summary>
        [JsonProperty("options", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ShareByLinkOptionsDTO Options { get; set; }

        /// <summary>
        /// Unlike the link and mail requests there is no mode field; only type is sent, by name.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SharingTypeDTO ShareType { get; set; }
    }
}
