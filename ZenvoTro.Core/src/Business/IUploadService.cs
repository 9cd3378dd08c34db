/*
 * Upload contract: every upload takes a resume key string, and overloads differ in taking an
 * ILocalFile or a Stream and in an optional CreateItemAsync delegate. Each single upload returns
 * an ItemInfo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business
{
    public interface IUploadService
    {
        Task<ItemInfo> UploadFileAsync(ItemInfo item, ILocalFile file, string resumeKey, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        Task<ItemInfo> UploadFileAsync(ItemInfo item, ILocalFile file, string resumeKey, CreateItemAsync createItemAsync, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        Task<ItemInfo> UploadStreamAsync(ItemInfo item, System.IO.Stream stream, string resumeKey, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        Task<ItemInfo> UploadStreamAsync(ItemInfo item, System.IO.Stream stream, string resumeKey, CreateItemAsync createItemAsync, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        /// <summary>
        /// The path variant takes a parent id and path and returns a list of items rather than a
        /// single one.
        /// </summary>
        Task<IReadOnlyList<ItemInfo>> UploadFileWithPathAsync(ItemInfo item, string parentId, string path, ILocalFile file, string resumeKey, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Takes the parent, path, name and modification date plus the resume key, and returns an
        /// ItemInfo without taking any content.
        /// </summary>
        Task<ItemInfo> InitUploadAsync(string parentId, string path, string name, DateTime? modificationDateUtc, string resumeKey, CancellationToken cancellationToken);

        /// <summary>
        /// Both trailing parameters are optional: itemIdToDelete defaults to null and the token to
        /// CancellationToken.None.
        /// </summary>
        Task CleanupAfterCancellationAsync(string resumeKey, string itemIdToDelete = default, CancellationToken cancellationToken = default);
    }
}
