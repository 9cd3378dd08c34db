/*
 * Pairs a document id and a collect id with a digest for JSON; unlike its sibling DTOs, it does
 * not implement IDTO.
 */
using Newtonsoft.Json;

namespace SelbeVia.Communication.DTO
{
    internal class SignatureRequestDTO
    {
        [JsonProperty("documentId")]
        public string DocumentId { get; set; }

        [JsonProperty("collectId")]
        public string CollectId { get; set; }

        [JsonProperty("digestToSign")]
        public string DigestToSign { get; set; }
    }
}
