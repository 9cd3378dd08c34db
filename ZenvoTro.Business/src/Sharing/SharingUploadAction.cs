/*
 * Uploads a local file into the remote sharing folder as one sharing action. The constructor
 * builds Item from the ShareItem. ShouldExecuteAsync throws when the bytes still to send exceed
 * the limited free space, and ExecuteAsync uploads and writes the resulting remote ids back onto
 * Item and ItemToShare. Both steps use the same resume key, so the quota check counts only the
 * part not yet uploaded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;
using Unity;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Business.Sharing
{
    class SharingUploadAction : ISharingAction
    {
        #region properties

        [Dependency]
        public IResumeUploadManager ResumeManager { get; set; }

        [Dependency]
        public IStorageWatcher StorageWatcher { get; set; }

        [Dependency]
        public IUploadService UploadService { get; set; }

        #endregion properties

        #region Implementation of ISharingAction

        public ItemInfo Item { get; }

        /// <summary>
        /// GetItem reads only ItemToShare, so that assignment must come first. The injected
        /// properties are set after construction and are not used here.
        /// </summary>
        public SharingUploadAction(ShareItem itemToShare, string remoteSharingFolderId)
        {
            RemoteSharingFolderId = remoteSharingFolderId;
            ItemToShare = itemToShare;
            Item = GetItem();
        }

        public ShareItem ItemToShare { get; }

        private ItemInfo GetItem()
        {
            return new ItemInfo()
            {
                Id = ItemToShare.RemoteId,
                ParentId = ItemToShare.RemoteParentId,
                Name = ItemToShare.RemoteName,
                IsDirectory = ItemToShare.Item.Attributes.HasFlag(LocalFileAttributes.Directory),
                ModificationDateUtc = ItemToShare.Item.ModificationDateUtc
            };
        }

        /// <summary>
        /// Directories count as zero bytes. For a file, the resume offset is subtracted only when
        /// CanResume is Yes, and a negative offset counts as 0. For example, a 1000-byte file
        /// resumable at offset 400 needs 600, and the same file with no resume needs 1000.
        /// </summary>
        private async Task<long> GetSizeToUploadAsync()
        {
            if (Item.IsDirectory)
            {
                return 0;
            }

            var resumeInfo = await ResumeManager.GetUploadInfoWithoutVerifyingHashAsync(GetResumeKey(), CancellationToken.None);
            return await ((ILocalFile)ItemToShare.Item).GetSizeAsync() - Math.Max(resumeInfo.CanResume == CanResume.Yes ? resumeInfo.Offset : 0, 0);
        }

        public string RemoteSharingFolderId { get; }

        /// <summary>
        /// The folder id, parent path and name joined by ':' identify one upload. The same key is
        /// used for the resume lookup and for the upload, so both point to the same partial
        /// transfer.
        /// </summary>
        private string GetResumeKey()
        {
            return RemoteSharingFolderId + ":" + ItemToShare.RemoteParentPath + ":" + ItemToShare.RemoteName;
        }

        private static readonly ILogger Log = Logger.ForType<SharingUploadAction>();
        public async Task<bool> ShouldExecuteAsync(CancellationToken cancellationToken)
        {
            var transferSize = await GetSizeToUploadAsync();
            // Only limited storage is checked; free space exactly equal to the transfer size
            // passes.
            if (StorageWatcher.StorageInfo.IsLimited && StorageWatcher.StorageInfo.FreeSpace < transferSize)
            {
                Log.Warning("ShouldExecuteAsync").WithMessage("The file or directory '{0}' cannot be shared because you have no more space on your server. Free space before sharing again.", Item).Log();
                throw new StorageQuotaExceededException("Storage quota exceeded");
            }

            return true;
        }

        public async Task ExecuteAsync(IProgress<TransferProgress> progress, CancellationToken cancellationToken)
        {
            // The cast throws InvalidCastException if the shared item is not an ILocalFile.
            var file = ((ILocalFile)ItemToShare.Item);
            var result = await UploadService.UploadFileWithPathAsync(
                Item,
                RemoteSharingFolderId,
                ItemToShare.RemoteParentPath,
                file,
                GetResumeKey(),
                progress,
                cancellationToken
                );

            // The last returned item is taken as the uploaded file, and Last throws if the result
            // is empty. All returned ids, in order, become RemotePath.
            var last = result.Last();
            Item.Id = last.Id;
            ItemToShare.RemoteId = last.Id;
            ItemToShare.RemotePath = result.Select(i => i.Id).ToList();
        }

        #endregion
    }
}
