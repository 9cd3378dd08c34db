using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZenvoTro.Core.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Provides a mutable implementation to <see cref="IReadOnlyServerSettings"/>.
    /// </summary>
    [SettingsSection("Server")]
    public class ServerSettings : IReadOnlyServerSettings, IGlobalSettingsSection
    {
        /// <summary>
        ///   Gets or sets whether the server certificate check is bypassed.
        ///   Defaults to <c>false</c>.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool BypassServerCertificateCheck { get; set; }

        /// <summary>
        ///   Gets or sets whether websocket is disabled.
        ///   Defaults to <c>false</c>.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool DisableWebsocket { get; set; }

        /// <inheritdoc />
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool DisableExpect100Continue { get; set; }

        /// <inheritdoc />
        [JsonConverter(typeof(LegacyServerUrlConverter))]
        public string ServerUrl { get; set; }

        /// <inheritdoc />
        public Guid? ProxyProfile { get; set; }

        /// <inheritdoc />
        public string Workspace { get; set; }

        /// <inheritdoc />
        public List<ProxyProfile> Profiles { get; set; }

        /// <summary>
        /// JsonIgnore keeps this read-only view out of serialization, so only the mutable List
        /// property is persisted.
        /// </summary>
        [JsonIgnore]
        IReadOnlyCollection<ProxyProfile> IReadOnlyServerSettings.Profiles => Profiles;

        /// <inheritdoc />
        public List<SystemProxyCredentials> SystemProxyCredentials { get; set; }

        /// <summary>
        /// The read-only view is excluded here as well. Unknown JSON keys land in ExtensionData and
        /// are written back, so fields this class does not model survive a load and save
        /// round-trip.
        /// </summary>
        [JsonIgnore]
        IReadOnlyCollection<SystemProxyCredentials> IReadOnlyServerSettings.SystemProxyCredentials => SystemProxyCredentials;

        /// <inheritdoc />
        public BandwidthSettings Bandwidth { get; set; }

        /// <summary>
        ///   Gets or sets additional JSON data not mapped to a property.
        /// </summary>
        [JsonExtensionData]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
