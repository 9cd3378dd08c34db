/*
 * User-directory calls layered on the base business contract: the current and detailed user, user
 * search, paged user listing, group members and groups, and download of a customized resource for
 * a workspace into a caller-supplied stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Asgard;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Core.Communication
{
    public interface IAsgardCommunicationService : IBusinessCommunicationService
    {
        Task<DetailedUser> GetCurrentUserAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns one list, unlike the paged pair below.
        /// </summary>
        Task<IReadOnlyList<BasicUser>> SearchUsersAsync(string searchValue, CancellationToken cancellationToken = default);

        /// <summary>
        /// Paging begins with this first page; each later page is requested by passing the previous
        /// PageResult to GetUsersNextPageAsync.
        /// </summary>
        Task<PageResult<BasicUser>> GetUsersFirstPageAsync(string searchValue, CancellationToken cancellationToken = default);

        Task<PageResult<BasicUser>> GetUsersNextPageAsync(PageResult<BasicUser> previousPage, CancellationToken cancellationToken = default);

        Task<DetailedUser> GetDetailedUserAsync(string userId, CancellationToken cancellationToken = default);

        Task<IReadOnlyList<BasicUser>> GetUsersFromGroupAsync(string groupId, CancellationToken cancellationToken = default);

        Task<IReadOnlyList<UserGroup>> GetUserGroupsAsync(CancellationToken cancellationToken = default);

        Task DownloadCustomizedResourceAsync(string workspace, LokiCustomizedResource customizedResource, Stream outputStream, CancellationToken cancellationToken = default);
    }
}
