/*
 * Sends a collect's signatures with a POST to api/collects/{id}/sign. The JSON body holds only the
 * digestToSigns list, because the base properties are JsonIgnore and travel in the headers and
 * route. The answer is the collect's status.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SelbeVia.Core.Business;
using ZenvoTro.Communication;

namespace SelbeVia.Communication.Requests
{
    [HttpRequest("POST", "", "api/collects/{CollectId}/sign", HandleRequestPropertiesAs.Body)]
    [HttpHeader("X-Application-Code", "{ApplicationCode}")]
    [HttpHeader("X-User-Certificate", "{UserCertificate}")]
    internal class SignCollectRequest : CollectRequestBase, IRequest<CollectStatusInfo>
    {
        /// <summary>
        /// The signatures, each in the <see cref="DigestToSign.Digest"/> of its document.
        /// </summary>
        [JsonProperty("digestToSigns")]
        public IList<DigestToSign> DigestToSigns { get; set; }
    }
}
