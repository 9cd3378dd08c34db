using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO.Asgard
{
    /// <summary>
    /// A group as a name and ID pair; each stays null when its key is missing.
    /// </summary>
    internal class UserGroupDTO : IDTO
    {
        /// <example>
        /// {
        ///   "name": "string",
        ///   "id": "string"
        /// }
        /// </example>

        /// <summary>
        /// User group name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// User group ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
