using System.Collections.Generic;
using System.Runtime.Serialization;

using ZenvoTro.Core.Configuration;

using Newtonsoft.Json;

namespace ZenvoTro.Core.Business.Sharing
{
    /// <summary>
    /// Represents a modifiable sharing request. Does not belong to the immutable PowerShare domain model.
    /// </summary>
    [SettingsSection("Sharing")]
    public class SharingSettings : IUserSettingsSection
    {
        /// <summary>
        /// Collaborations starts empty rather than null, and OnDeserialized keeps it that way after
        /// JSON input.
        /// </summary>
        public SharingSettings()
        {
            Mode = ShareReplaceMode.None;
            Collaborations = new List<Collaboration>();
        }

        /// <summary>
        /// How the remote folder should behave for this sharing.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public ShareReplaceMode Mode { get; set; }

        /// <summary>
        /// Id of the remote folder where the files are uploaded (if <see cref="Mode"/> is <see cref="ShareReplaceMode.Replace"/>). <see langword="null"/> otherwise.
        /// </summary>
        public string RemoteFolderId { get; set; }

        /// <summary>
        /// Unique path of the remote folder where the files are uploaded (if <see cref="Mode"/> is <see cref="ShareReplaceMode.Replace"/>). <see langword="null"/> otherwise.
        /// </summary>
        public string RemoteFolderPath { get; set; }
        
        /// <summary>
        /// List of collaborations used to cut the files in folders.
        /// </summary>
        public IList<Collaboration> Collaborations { get; set; }

        [JsonConverter(typeof(ZeroToNullConverter))]
        public int? MaxDownloadLimit { get; set; }

        /// <summary>
        /// if true, the server will automatically delete the items when they are locked.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool AutoDelete { get; set; }

        /// <summary>
        /// DefaultValueHandling.Include keeps false in the serialized output, so the flag is always
        /// written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool AddWatermarkToSharedFiles { get; set; }

        /// <summary>
        /// Json.NET calls this after populating the object. A JSON null for Collaborations would
        /// otherwise leave the list null for callers.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Collaborations == null)
            {
                Collaborations = new List<Collaboration>();
            }
        }
    }

    /// <summary>
    /// A collaboration entry identified only by its full path.
    /// </summary>
    public class Collaboration
    {
        public string FullPath { get; set; }
    }
}
