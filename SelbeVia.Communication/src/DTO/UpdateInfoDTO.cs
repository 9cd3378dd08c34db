/*
 * Maps an update-check JSON reply onto typed properties.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace SelbeVia.Communication.DTO
{
    internal class UpdateInfoDTO : IDTO
    {
        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonProperty("upToDate")]
        public bool UpToDate { get; set; }

        /// <summary>
        /// VersionConverter reads and writes the version as a dotted string such as 1.2.3 under the
        /// versionTo key.
        /// </summary>
        [JsonProperty("versionTo"), JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }

        [JsonProperty("metadata")]
        public IDictionary<string, string> Metadata { get; set; }
    }
}
