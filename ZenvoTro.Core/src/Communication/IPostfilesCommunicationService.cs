/*
 * Declares the asynchronous calls to the postfiles API, which read folder changes since a
 * modification marker, the legacy user id and the storage info. Each call takes a cancellation
 * token, which is optional only for the storage call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// The calls to the postfiles API.
    /// </summary>
    public interface IPostfilesCommunicationService
    {
        /// <summary>
        /// Returns the folder changes after the given marker. The caller passes the retry delay as
        /// a Ref&lt;TimeSpan&gt; instead of a plain value.
        /// </summary>
        Task<IReadOnlyList<FolderChange>> GetFolderChangesSinceAsync(string lastFolderModification, bool isLongPoll, Ref<TimeSpan> delayBeforeRetry, CancellationToken cancellationToken);

        Task<string> GetLegacyUserIdAsync(CancellationToken cancellationToken);

        Task<StorageInfo> GetStorageAsync(CancellationToken cancellationToken = default);
    }
}
