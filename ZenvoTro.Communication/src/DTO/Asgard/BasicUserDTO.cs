using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO.Asgard
{
    /// <summary>
    /// Adds displayName and canAuthenticate to the shared user fields. A response without
    /// canAuthenticate leaves it false. The example JSON also lists the inherited keys.
    /// </summary>
    internal class BasicUserDTO : UserBaseDTO
    {
        /// <example>
        /// {
        ///   "id": "string",
        ///   "@avatar": "string",
        ///   "email": "string",
        ///   "login": "string",
        ///   "lastName": "string",
        ///   "firstName": "string",
        ///   "company": "string",
        ///   "status": "active",
        ///   "visibility": "hidden",
        ///   "rights": "hidden",
        ///   "displayName": "string",
        ///   "canAuthenticate": true
        /// }
        /// </example>
        
        /// <summary>
        /// User's displayed name
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// True if the user is authorised to connect to Flex
        /// </summary>
        [JsonProperty("canAuthenticate")]
        public bool CanAuthenticate { get; set; }
    }
}
