/*
 * Binds a signed document's content, id and name to JSON keys through Newtonsoft attributes; keys
 * absent from the payload leave those properties null.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace SelbeVia.Communication.DTO
{
    internal class SignedDocumentDTO : IDTO
    {
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("documentId")]
        public string DocumentId { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
