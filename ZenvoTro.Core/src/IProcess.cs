/*
 * Process handle: association state, nullable id and exit code, an exit flag, and a cancellable
 * wait for exit.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core
{
    public interface IProcess
    {
        bool Associated { get; }
        int? ProcessId { get; }
        bool HasExited { get; }
        int? ExitCode { get; }
        Task<int?> WaitForExitAsync(CancellationToken cancellationToken);
    }
}
