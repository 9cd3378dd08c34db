using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO.Asgard
{
    /// <summary>
    /// Fields shared by BasicUserDTO and DetailedUserDTO. Rights starts as RightsDTO.All, so a
    /// response without a rights key keeps All rather than the type's default. For visibility, a
    /// JSON null is skipped instead of assigned, and a null value is left out when writing.
    /// </summary>
    internal abstract class UserBaseDTO : IDTO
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
        ///   "rights": "hidden"
        /// }
        /// </example>
        
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// The JSON key includes the @ prefix, so changing the attribute to plain "avatar" would
        /// stop this field from being read.
        /// </summary>
        [JsonProperty("@avatar")]
        public string AvatarUrl { get; set; }

        /// <summary>
        /// User's email
        /// </summary>

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// User's login
        /// </summary>

        [JsonProperty("login")]
        public string Login { get; set; }

        /// <summary>
        /// User's last name
        /// </summary>

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        /// <summary>
        /// User's first name
        /// </summary>

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        /// <summary>
        /// User's company
        /// </summary>

        [JsonProperty("company")]
        public string Company { get; set; }

        /// <summary>
        /// User's status
        /// </summary>

        [JsonProperty("status")]
        public UserStatusDTO Status { get; set; }

        /// <summary>
        /// Visibility of the user according to the logged in user
        /// </summary>

        [JsonProperty("visibility", NullValueHandling = NullValueHandling.Ignore)]
        public UserVisibilityDTO Visibility { get; set; }

        /// <summary>
        /// Rights of the user according to the logged in user
        /// </summary>

        [JsonProperty("rights")]
        public RightsDTO Rights { get; set; } = RightsDTO.All;
    }
}
