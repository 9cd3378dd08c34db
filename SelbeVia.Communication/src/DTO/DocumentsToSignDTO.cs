/*
 * Carries one document entry through JSON, with Newtonsoft binding each property to the key in its
 * attribute; a key missing from the payload leaves that property at its default.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using SelbeVia.Core.Business;

namespace SelbeVia.Communication.DTO
{
    internal class DocumentsToSignDTO : IDTO
    {
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("digest")]
        public string Digest { get; set; }

        /// <summary>
        /// With no converter attached, Newtonsoft writes this enum as its number.
        /// </summary>
        [JsonProperty("kind")]
        public SignType Kind { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonProperty("localDocumentId")]
        public string LocalDocumentId { get; set; }

        [JsonProperty("signedDocumentLocalDirectory")]
        public string SignedDocumentLocalDirectory { get; set; }
    }
}
