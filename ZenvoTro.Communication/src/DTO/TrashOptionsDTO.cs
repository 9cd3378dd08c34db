/*
 * Deserializes one flag telling whether the trash may be emptied.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class TrashOptionsDTO : IDTO
    {
        [JsonProperty("canEmptyTrash")]
        public bool CanEmptyTrash { get; set; }
    }
}
