namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Server-side upload state. CreateFromUploadStatus copies only ItemId and Offset into resume
    /// info; Status, SHA1 and MD5 are not carried over.
    /// </summary>
    public class RemoteUploadStatus
    {
        /// <summary>
        ///   Gets or sets the ID of the item being uploaded (or null if no corresponding item was created yet).
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        ///   Gets or sets the offset of the currently uploaded file.
        /// </summary>
        public long Offset { get; set; }

        /// <summary>
        ///   Gets or sets the current status of the file upload.
        /// </summary>
        public ItemUploadStatus Status { get; set; }

        /// <summary>
        ///   Gets or sets the SHA-1 of the local file being uploaded (only used for upload resumption purpose).
        /// </summary>
        public string SHA1 { get; set; }

        /// <summary>
        ///   Gets or sets the MD5 of the local file being uploaded (only used for upload resumption purpose).
        /// </summary>
        public string MD5 { get; set; }
    }
}
