/*
 * Contract for downloading an item into a local file with a resume key, progress, collision policy
 * and cancellation, plus cleanup after cancellation for that key and file.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business
{
    public interface IDownloadService
    {
        Task<ILocalFile> DownloadItemAsync(ItemInfo item, ILocalFile targetFile, string resumeKey, IProgress<TransferProgress> progress, PathCollisionPolicy pathCollisionPolicy, CancellationToken cancellationToken);
        Task CleanupAfterCancellationAsync(string resumeKey, ILocalFile targetFile);
    }
}
