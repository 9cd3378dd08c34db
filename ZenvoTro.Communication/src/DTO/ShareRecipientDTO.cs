/*
 * Adds a recipient type, which is always serialized, even when it equals the enum's default value.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class ShareRecipientDTO : SimpleShareRecipientDTO
    {
        /// <example>
        /// {
        ///   "id": "string",
        ///   "email": "user@email.com",
        ///   "type": "user"
        /// }
        /// </example>

        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Include)]
        public RecipientTypeDTO Type { get; set; }
    }
}
