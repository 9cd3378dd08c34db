/*
 * Keyed records for resuming transfers. Downloads keep an ETag, and uploads keep the server item
 * id and whether the upload started.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenvoTro.Core.Business
{
    public abstract class ResumptionInfoBase
    {
        public string Key { get; set; }
        /// <summary>
        /// Set to the current UTC time when the record is created.
        /// </summary>
        public DateTime LastSeenUtc { get; set; } = DateTime.UtcNow;
    }

    public class DownloadInfo : ResumptionInfoBase
    {
        public string ETag { get; set; }
    }

    public class UploadInfo : ResumptionInfoBase
    {
        public string ItemId { get; set; }
        public bool UploadStarted { get; set; }
    }
}
