using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// With default serializer settings, an unset Permissions is written as a null
    /// sharingPermissions.
    /// </summary>
    internal class ShareRecipientWithPermissionsDTO : ShareRecipientDTO
    {
        /// <example>
        /// {
        ///   "id": "string",
        ///   "email": "user@email.com",
        ///   "type": "user",
        ///   "sharingPermissions": { }
        /// }
        /// </example>
        
        [JsonProperty("sharingPermissions")]
        public SharePermissionsDTO Permissions { get; set; }
    }
}
