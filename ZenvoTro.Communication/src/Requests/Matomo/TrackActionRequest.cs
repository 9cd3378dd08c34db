/*
 * Holds the parameters of a page-view hit on a tracking endpoint, a GET of piwik.php with rec=1
 * and apiv=1 fixed in the path. Each property is named by its JsonProperty attribute and handled
 * as the query string. EventTrackingRequest inherits every field here and adds its event fields on
 * top.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests.Matomo
{
    /// <summary>
    /// Request to track a view of a document path on a Matomo server
    /// </summary>
    [HttpRequest("GET", "", "piwik.php?rec=1&apiv=1", HandleRequestPropertiesAs.QueryString)]
    internal class TrackActionRequest : IRequest
    {
        // see https://developer.piwik.org/api-reference/tracking-api

        #region Available Fields

        [JsonProperty("action_name")]
        public string DocumentTitle { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// VisitorId and UserId are separate parameters: _id has no Ignore setting, while uid is
        /// dropped when null.
        /// </summary>
        [JsonProperty("_id")]
        public string VisitorId { get; set; }

        [JsonProperty("idsite")]
        public string SiteId { get; set; }

        [JsonProperty("uid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string UserId { get; set; }

        /// <summary>
        /// dimension1 is the only custom dimension without an Ignore setting. dimension2 through
        /// dimension8 are all dropped when null.
        /// </summary>
        [JsonProperty("dimension1")]
        public string ProductName { get; set; }

        [JsonProperty("dimension2", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string UserType { get; set; }

        [JsonProperty("dimension3", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Workspace { get; set; }

        [JsonProperty("dimension4", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Server { get; set; }

        [JsonProperty("dimension5", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ProductVersion { get; set; }

        [JsonProperty("dimension6", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OSVersion { get; set; }

        [JsonProperty("dimension7", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DotnetReleaseKey { get; set; }

        [JsonProperty("dimension8", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string OfficeLicenseNames { get; set; }

        /// <summary>
        /// Rand is an int with no Ignore setting, so an unset Rand is still serialized as 0.
        /// </summary>
        [JsonProperty("rand")]
        public int Rand { get; set; }

        [JsonProperty("res")]
        public string ScreenResolution { get; set; }

        #endregion
    }
}
