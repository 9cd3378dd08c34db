/*
 * Holds an error payload read from JSON, mapping errorMsg and errorLabel onto Message and Label.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;

namespace SelbeVia.Communication.DTO
{
    internal class ErrorDTO : IDTO
    {
        [JsonProperty("errorMsg")]
        public string Message { get; set; }

        [JsonProperty("errorLabel")]
        public string Label { get; set; }
    }
}
