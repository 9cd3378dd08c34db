namespace ZenvoTro.Core.Business
{
    public class UploadResumeInfo
    {
        /// <summary>
        /// The private constructor forces creation through the two factory methods below.
        /// </summary>
        private UploadResumeInfo()
        {
        }

        /// <summary>
        /// A fresh start always begins at offset 0. itemId may be null.
        /// </summary>
        public static UploadResumeInfo CreateEmpty(CanResume canResume, string itemId)
        {
            return new UploadResumeInfo
            {
                CanResume = canResume,
                ItemId = itemId,
                Offset = 0
            };
        }

        /// <summary>
        /// uploadStatus must be non-null. Only ItemId and Offset are copied; its checksums and
        /// Status are dropped.
        /// </summary>
        public static UploadResumeInfo CreateFromUploadStatus(CanResume canResume, RemoteUploadStatus uploadStatus)
        {
            return new UploadResumeInfo
            {
                CanResume = canResume,
                ItemId = uploadStatus.ItemId,
                Offset = uploadStatus.Offset
            };
        }

        /// <summary>
        ///   ItemId of the item provided by the service.
        /// </summary>
        public string ItemId { get; private set; }

        /// <summary>
        ///   Indicate if a transfer can be resumed and if additional operations are needed.
        /// </summary>
        public CanResume CanResume { get; private set; }

        /// <summary>
        ///   Offset of the server if supported, 0 if no support or 0 in general.
        /// </summary>
        public long Offset { get; private set; }
    }
}
