/*
 * Extends the page-view tracking request with event fields on the same GET endpoint. Its own
 * properties and the inherited ones are handled as the query string under their JSON names.
 */
using ZenvoTro.Communication.DTO;
using Newtonsoft.Json;
using System.Net.Http;

namespace ZenvoTro.Communication.Requests.Matomo
{
    /// <summary>
    /// Request to track an event with an optional value on a Matomo server
    /// </summary>
    [HttpRequest("GET", "", "piwik.php?rec=1&apiv=1", HandleRequestPropertiesAs.QueryString)]
    internal class EventTrackingRequest : TrackActionRequest
    {
        // see https://developer.piwik.org/api-reference/tracking-api

        #region Available Fields

        [JsonProperty("e_c")]
        public string EventCategory { get; set; }

        [JsonProperty("e_a")]
        public string EventAction { get; set; }

        /// <summary>
        /// Unlike e_c and e_a, this field and e_v are dropped when null, so an event may carry no
        /// name or value.
        /// </summary>
        [JsonProperty("e_n", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string EventName { get; set; }

        /// <summary>
        /// The value is nullable so that a real 0 can still be sent: only null equals the default
        /// and is dropped, while 0.0 is written.
        /// </summary>
        [JsonProperty("e_v", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double? EventValue { get; set; }

        #endregion
    }
}
