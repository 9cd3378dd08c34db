/*
 * Upload settings for a share: the target root id and name, the replace mode and the ReplaceNotify
 * flag.
 */
namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareUploadOptions
    {
        public string ShareRootId { get; set; }

        public string ShareRootName { get; set; }

        public ShareReplaceMode ReplaceMode { get; set; }

        public bool ReplaceNotify { get; set; }
    }
}
