using Newtonsoft.Json;

namespace SelbeVia.Communication.Requests
{
    /// <summary>
    /// What every request on a collect carries: the application code and the signer's certificate (in headers) and the collect id (in the route).
    /// </summary>
    internal abstract class CollectRequestBase
    {
        /// <summary>
        /// JsonIgnore keeps these three out of any body; they only fill the header and route
        /// placeholders of the derived requests.
        /// </summary>
        [JsonIgnore]
        public string ApplicationCode { get; set; }

        /// <summary>
        /// The base64 DER of the signer's certificate.
        /// </summary>
        [JsonIgnore]
        public string UserCertificate { get; set; }

        [JsonIgnore]
        public string CollectId { get; set; }
    }
}
