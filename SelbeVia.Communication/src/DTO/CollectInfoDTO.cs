/*
 * Server JSON describing a collect, returned when a collect is created and mapped to CollectInfo.
 * The signature and cancellation dates are nullable, so a missing or null value in the JSON leaves
 * them empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SelbeVia.Core.Business;
using ZenvoTro.Communication.DTO;

namespace SelbeVia.Communication.DTO
{
    internal class CollectInfoDTO : IDTO
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("status")]
        public CollectStatus Status { get; set; }

        [JsonProperty("creationDate")]
        public DateTime CreationDate { get; set; }

        [JsonProperty("signatureDate")]
        public DateTime? SignatureDate { get; set; }

        [JsonProperty("cancellationDate")]
        public DateTime? CancellationDate { get; set; }

        [JsonProperty("signatureRequest")]
        public IList<SignatureRequestDTO> SignatureRequest { get; set; }
    }
}
