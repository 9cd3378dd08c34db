using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// Share response that carries several recipient links, one options object and one item list,
    /// all applying to the same share.
    /// </summary>
    internal class ShareMultiLinkDTO : IDTO
    {
        /// <example>
        /// {
        ///   "id": "string",
        ///   "links": [
        ///     {
        ///       "id": "string",
        ///       "$content": {
        ///         "id": "string",
        ///         "name": "string",
        ///         "isFolder": true
        ///       },
        ///       "url": "string",
        ///       "recipient": "string",
        ///       "recipientId": "string",
        ///       "recipientType": "group",
        ///       "shareDate": "2020-01-26T18:43:39.824+01:00",
        ///       "sharingPermissions": {
        ///         "canDownload": true,
        ///         "canUpload": true,
        ///         "canManage": true
        ///       },
        ///       "canUpdatePermissions": true,
        ///       "editable": true
        ///     }
        ///   ],
        ///   "options": {
        ///     "hasPassword": true,
        ///     "sharingEndDate": "2020-01-15T00:00:00+01:00",
        ///     "hasSharingEndDate": true,
        ///     "emailSendingDate": "2020-01-15T09:40:00+01:00",
        ///     "showRecipients": true,
        ///     "autoDelete": false,
        ///     "maxDownload": 1,
        ///     "hasMaxDownload": true,
        ///     "notify": true,
        ///     "ownerNotificationRate": "DAY"
        ///   },
        ///   "$items": [
        ///     {
        ///       "id": "string",
        ///       "name": "string",
        ///       "isFolder": true
        ///     }
        ///   ]
        /// }
        /// </example>

        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Exposed read-only, so callers cannot add links through it; it is null when the key is
        /// absent.
        /// </summary>
        [JsonProperty("links")]
        public IReadOnlyList<RecipientLinkDTO> Links { get; set; }

        /// <summary>
        /// Uses the response shape of the options, with has* flags, not the ShareOptionsDTO display
        /// settings.
        /// </summary>
        [JsonProperty("options")]
        public ShareOptionsResponseDTO Options { get; set; }

        /// <summary>
        /// The key is "$items", dollar sign included, as is "$content" inside each link; keep the
        /// prefix in the attribute.
        /// </summary>
        [JsonProperty("$items")]
        public IReadOnlyList<ItemDTO> Items { get; set; }
    }
}
