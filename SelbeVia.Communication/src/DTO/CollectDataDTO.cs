/*
 * Server JSON for a collect's contents, read by GetCollectAsync and mapped to CollectData: the
 * collect id and its signed documents.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZenvoTro.Communication.DTO;

namespace SelbeVia.Communication.DTO
{
    internal class CollectDataDTO : IDTO
    {
        [JsonProperty("collectId")]
        public string CollectId { get; set; }

        [JsonProperty("documents")]
        public IList<SignedDocumentDTO> Documents { get; set; }
    }
}
