/*
 * Contract for a cancellable migration run for one user id, returning a boolean.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public interface IAccountMigration
    {
        Task<bool> ExecuteAsync(string asgardUserId, CancellationToken cancellationToken);
    }
}
