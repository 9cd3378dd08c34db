using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO.Asgard
{
    /// <summary>
    /// Full profile for one user: the shared UserBaseDTO fields plus contact, locale and
    /// organisation details. Every added field except UserType is a plain string, so any key
    /// missing from the response leaves that property null, and callers must not assume a profile
    /// field is filled in. Locale and Timezone keep the raw strings the server sends, with no
    /// parsing or checking here. The example JSON repeats the inherited keys, so it shows the whole
    /// payload rather than only this class's properties.
    /// </summary>
    internal class DetailedUserDTO : UserBaseDTO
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
        ///   "accountCreator": "string",
        ///   "address": "string",
        ///   "biography": "string",
        ///   "city": "string",
        ///   "country": "string",
        ///   "department": "string",
        ///   "function": "string",
        ///   "locale": "string",
        ///   "phone": "string",
        ///   "timezone": "string",
        ///   "userType": "guest",
        ///   "workspace": "string",
        ///   "zipCode": "string"
        /// }
        /// </example>
        
        /// <summary>
        /// Account creator's ID
        /// </summary>

        [JsonProperty("accountCreator")]
        public string AccountCreator { get; set; }

        /// <summary>
        /// User's address
        /// </summary>
        
        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// User's biography
        /// </summary>

        [JsonProperty("biography")]
        public string Biography { get; set; }

        /// <summary>
        /// User's city
        /// </summary>

        [JsonProperty("city")]
        public string City { get; set; }

        /// <summary>
        /// User's country
        /// </summary>

        [JsonProperty("country")]
        public string Country { get; set; }

        /// <summary>
        /// User's department
        /// </summary>

        [JsonProperty("department")]
        public string Department { get; set; }

        /// <summary>
        /// User's function
        /// </summary>

        [JsonProperty("function")]
        public string Function { get; set; }

        /// <summary>
        /// User's locale
        /// </summary>

        [JsonProperty("locale")]
        public string Locale { get; set; }

        /// <summary>
        /// User's phone number
        /// </summary>

        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// User's timezone
        /// </summary>

        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        /// <summary>
        /// User's type
        /// </summary>

        [JsonProperty("userType")]
        public UserTypeDTO UserType { get; set; }

        /// <summary>
        /// User's default workspace
        /// </summary>

        [JsonProperty("workspace")]
        public string Workspace { get; set; }

        /// <summary>
        /// User's zip code
        /// </summary>

        [JsonProperty("zipCode")]
        public string ZipCode { get; set; }
    }
}
