/*
 * Sends a POST to v1/sharings with a JSON body of item ids, type, mode and optional options, and
 * reads a ShareDTO.
 */
using System.Collections.Generic;
using System.Net.Http;
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenvoTro.Communication.Requests
{
    [HttpRequest("POST", "postfiles", "v1/sharings", HandleRequestPropertiesAs.Body)]
    internal class ShareByLinkRequest : IRequest<ShareDTO>
    {
        [JsonProperty("itemIds")]
        public IList<string> ItemIds { get; set; }

        /// <summary>
        /// Options is left out of the body when null.
        /// </summary>
        [JsonProperty("options", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public ShareByLinkOptionsDTO Options { get; set; }

        /// <summary>
        /// StringEnumConverter writes the enum name as text instead of its number, and the same
        /// applies to mode below.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SharingTypeDTO ShareType { get; set; }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SharingModeDTO ShareMode { get; set; }
    }
}
