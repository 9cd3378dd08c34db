/*
 * Holds a workspace's name, its default language, the list of available language codes and its web
 * app URL.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class WorkspaceDTO : IDTO
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("defaultLanguage")]
        public string DefaultLanguage { get; set; }

        [JsonProperty("languages")]
        public IReadOnlyList<string> Languages { get; set; }

        [JsonProperty("webAppUrl")]
        public string WebAppUrl { get; set; }
    }
}
