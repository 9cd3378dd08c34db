/*
 * Sharing contract with two groups: local entries are uploaded to the sharing folder or shared by
 * mail or link, while existing remote item ids are shared for Outlook with or without
 * per-recipient tracking.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.Core.Business.Sharing
{
    public interface IShareService
    {
        /// <summary>
        /// Returns a list of strings; the callback is consulted when a local entry clashes with an
        /// existing remote item.
        /// </summary>
        Task<IList<string>> UploadToSharingFolder(IEnumerable<ILocalFileSystemEntry> items, IProgress<ShareTransferProgress> shareProgress,
                                                ShareUploadOptions uploadOptions, IShareCallBack uiCallBack, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the same inputs as the sharing-folder upload plus mail creation info, and returns
        /// no result.
        /// </summary>
        Task ShareByMailAsync(IEnumerable<ILocalFileSystemEntry> items, IProgress<ShareTransferProgress> shareProgress,
                              ShareByMailCreationInfo shareCreationInfos, ShareUploadOptions uploadOptions, IShareCallBack uiCallBack, CancellationToken cancellationToken = default);
        /// <summary>
        /// Like the mail share but with link creation info, and it returns a ShareLinkInfo.
        /// </summary>
        Task<ShareLinkInfo> ShareByLinkAsync(IEnumerable<ILocalFileSystemEntry> items, IProgress<ShareTransferProgress> shareProgress,
                              ShareByLinkCreationInfo shareCreationInfos, ShareUploadOptions uploadOptions, IShareCallBack uiCallBack, CancellationToken cancellationToken = default);

        Task<ShareLinkInfo> ShareForOutlookWithoutTrackingAsync(IEnumerable<string> itemIds, ShareByLinkCreationOptions options, CancellationToken cancellationToken);
        /// <summary>
        /// The tracking variant also takes recipients and returns ShareMultiLinkInfo instead of a
        /// single ShareLinkInfo.
        /// </summary>
        Task<ShareMultiLinkInfo> ShareForOutlookWithTrackingAsync(IEnumerable<string> itemIds, IEnumerable<ShareRecipient> recipients, ShareByMultiLinkCreationOptions options, CancellationToken cancellationToken);
    }
}
