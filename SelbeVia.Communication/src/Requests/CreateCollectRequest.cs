/*
 * Creates a collect with a POST to api/collects. The folder id and documents are serialized as the
 * JSON body, while the JsonIgnore base properties fill only the headers. The server answers with a
 * CollectInfoDTO.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SelbeVia.Communication.DTO;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("POST", "", "api/collects", HandleRequestPropertiesAs.Body)]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    [HttpHeader("X-User-Certificate", "{UserCertificate}")]
    internal class CreateCollectRequest : CollectRequestBase, IRequest<CollectInfoDTO>
    {
        [JsonProperty("folderId")]
        public string FolderId { get; set; }

        [JsonProperty("documents")]
        public IList<DocumentsToSignDTO> Documents { get; set; }
    }
}
