/*
 * Identifies a share recipient by id, by email, or by both.
 */
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    internal class SimpleShareRecipientDTO : IDTO
    {
        /// <example>
        /// {
        ///   "id": "string",
        ///   "email": "user@email.com"
        /// }
        /// </example>

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Like Id, this is left out of the serialized JSON when null, so a recipient known only by
        /// id sends no email field.
        /// </summary>
        [JsonProperty("email", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Email { get; set; }
    }
}
