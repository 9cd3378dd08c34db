/*
 * Lists the documents to sign. Properties go in the query string, so the folder id becomes a
 * folderId parameter. Because its default is null, the parameter is left out entirely when no
 * folder is given.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SelbeVia.Communication.DTO;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("GET", "", "api/documents", HandleRequestPropertiesAs.QueryString)]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    internal class GetDocumentsToSignRequest : IRequest<List<DocumentsToSignDTO>>
    {
        [JsonIgnore]
        public string ApplicationCode { get; set; }

        [JsonProperty("folderId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FolderId { get; set; }
    }
}
