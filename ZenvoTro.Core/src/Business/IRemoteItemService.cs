using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Server items are addressed by id; every call here is cancellable except
    /// HandleItemCreationAlreadyExhaustedAsync, which takes no token.
    /// </summary>
    public interface IRemoteItemService
    {
        Task<IReadOnlyList<ItemInfo>> GetRootsAsync(CancellationToken cancellationToken);

        Task<IReadOnlyList<ItemInfo>> GetCollaborativeRootsAsync(CancellationToken cancellationToken);

        Task<ItemInfo> GetItemAsync(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Batch form of GetItemAsync: several ids are resolved in one call.
        /// </summary>
        Task<IReadOnlyList<ItemInfo>> GetItemsAsync(string[] ids, CancellationToken cancellationToken);

        Task<IReadOnlyList<ItemInfo>> GetChildrenAsync(string parentId, CancellationToken cancellationToken);

        /// <summary>
        /// Batch form taking several parent ids at once.
        /// </summary>
        Task<IReadOnlyList<ItemInfo>> GetChildrenAsync(string[] parentIds, CancellationToken cancellationToken);

        /// <summary>
        /// The path is returned as a list of items rather than a single string.
        /// </summary>
        Task<IReadOnlyList<ItemInfo>> GetItemPathAsync(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Recursively get the list of all the children (folders and files) of the list of provided parent ids.
        /// </summary>
        /// <param name="parendId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IReadOnlyList<ItemInfo>> GetChildrenRecursiveAsync(string parendId, CancellationToken cancellationToken);

        /// <summary>
        /// Only query is required; properties defaults to All, and a null after or before leaves
        /// that date bound open.
        /// </summary>
        Task<IReadOnlyList<SearchItemResult>> SearchItemsAsync(string query, string folderId, SearchProperties properties = SearchProperties.All, DateTimeOffset? after = null, DateTimeOffset? before = null, CancellationToken cancellationToken = default);

        Task<ItemInfo> CreateFolderAsync(string parentId, string name, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike CreateFolderAsync, isDir allows creating a file; modificationDateUtc may be null.
        /// </summary>
        Task<ItemInfo> CreateItemAsync(string parentId, string name, bool isDir, DateTime? modificationDateUtc, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a path under parentId in addition to the name and returns an ItemCreationResult,
        /// not a single ItemInfo.
        /// </summary>
        Task<ItemCreationResult> CreateItemWithPathAsync(string parentId, string path, string name, bool isDir, DateTime? modificationDateUtc, CancellationToken cancellationToken);

        /// <summary>
        /// Create the item whose name is specified, under the specified parent, or get the existing one if it already exists.
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="name"></param>
        /// <param name="isDir"></param>
        /// <param name="modificationDateUtc"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>an <see cref="ItemInfo" /> corresponding to the created or existing item.</returns>
        /// <exception cref="ServerExceptionCode.PermissionDenied">If the current user has no right to list the specified folder</exception>
        Task<ItemInfo> CreateOrGetItemAsync(string parentId, string name, bool isDir, DateTime? modificationDateUtc, CancellationToken cancellationToken);

        Task<ItemCreationResult> CreateOrGetItemWithPathAsync(string parentId, string path, string name, bool isDir, DateTime? modificationDateUtc, CancellationToken cancellationToken);

        /// <summary>
        /// Same inputs as CreateOrGetItemWithPathAsync, but a single ItemInfo is returned.
        /// </summary>
        Task<ItemInfo> CreateOrGetItemWithPathReturnLastAsync(string parentId, string path, string name, bool isDir, DateTime? modificationDateUtc, CancellationToken cancellationToken);

        /// <summary>
        /// If we do not already have an item or its parent, we cannot lock it (because we cannot find it in the client) (<see cref="Locking.LockManager"/>).
        /// This method is used in this case to lock it or an ancestor :
        ///     * request the parent if it exists and the .LockThisItemRatherThanParent flag is there (which means the item is an empty folder)
        ///     * if all the parents are exhausted, return the first newTopLevel item
        /// </summary>
        /// <param name="itemToCreate"></param>
        /// <param name="createItem"></param>
        /// <returns></returns>
        Task<(ItemInfo ItemToLock, bool LockItem)> HandleItemCreationAlreadyExhaustedAsync(ItemInfo itemToCreate, Func<Task<ItemInfo>> createItem);

        /// <summary>
        /// The moved item is returned so callers can use its updated state.
        /// </summary>
        Task<ItemInfo> MoveItemAsync(string id, string newParentId, CancellationToken cancellationToken);

        Task<ItemInfo> RenameItemAsync(string id, string newName, CancellationToken cancellationToken);

        /// <summary>
        /// Moves and renames in one call instead of chaining MoveItemAsync and RenameItemAsync.
        /// </summary>
        Task<ItemInfo> RenameAndMoveItemAsync(string id, string newParentId, string newName, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a LockInfo; release the lock with UnlockItemAsync.
        /// </summary>
        Task<LockInfo> LockItemAsync(string id, CancellationToken cancellationToken);

        Task UnlockItemAsync(string id, CancellationToken cancellationToken);

        Task DeleteItemAsync(string itemId, CancellationToken cancellationToken);

        /// <summary>
        /// Batch delete taking a list of item ids.
        /// </summary>
        Task DeleteItemsAsync(IList<string> itemIds, CancellationToken cancellationToken);

        /// <summary>
        /// resumptionInfo pairs a byte offset with an ETag; onETagChanged is awaited with a string
        /// ETag.
        /// </summary>
        Task DownloadFileAsync(ItemInfo item, ILocalFile outputFile, (long Offset, string ETag) resumptionInfo, IProgress<TransferProgress> progress, Func<string, Task> onETagChanged, CancellationToken cancellationToken);

        /// <summary>
        /// Same contract as the file overload, but data goes to a caller-supplied stream.
        /// </summary>
        Task DownloadFileAsync(ItemInfo item, System.IO.Stream outputStream, (long Offset, string ETag) resumptionInfo, IProgress<TransferProgress> progress, Func<string, Task> onETagChanged, CancellationToken cancellationToken);

        /// <summary>
        /// The directory is written as a zip, as the outputZipFile name states.
        /// </summary>
        Task DownloadDirectoryAsync(ItemInfo item, ILocalFile outputZipFile, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        Task DownloadDirectoryAsync(ItemInfo item, System.IO.Stream outputStream, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        Task<ItemInfo> UploadFileAsync(ItemInfo item, System.IO.Stream inputStream, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Nullable offset; the other overload takes no offset at all.
        /// </summary>
        Task<ItemInfo> UploadFileAsync(ItemInfo item, System.IO.Stream stream, long? offset, IProgress<TransferProgress> progress, CancellationToken cancellationToken);

        Task<RemoteUploadStatus> GetUploadStatusAsync(string itemId, CancellationToken cancellationToken);

        /// <summary>
        /// Takes no item id, so it acts on the whole trash.
        /// </summary>
        Task EmptyTrashAsync(CancellationToken cancellationToken);
    }
}
