using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;

namespace ZenvoTro.Windows.Business
{
    /// <summary>
    /// A started process, or none when the start gave no process (a document opened by a running application).
    /// </summary>
    public class ProcessWrapper : IProcess
    {
        private readonly Process _process;

        public ProcessWrapper(Process processOrNull)
        {
            _process = processOrNull;
        }

        /// <summary>
        /// False when the start gave no process.
        /// </summary>
        public bool Associated => _process != null;

        /// <summary>
        /// Null when there is no process.
        /// </summary>
        public int? ProcessId => _process?.Id;

        /// <summary>
        /// True when the process ended, or when there is none.
        /// </summary>
        public bool HasExited => _process?.HasExited ?? true;

        /// <summary>
        /// The exit code, or null while the process runs or when there is none.
        /// </summary>
        public int? ExitCode => _process != null && _process.HasExited ? _process.ExitCode : (int?)null;

        /// <summary>
        /// Waits for the process to end and gives its exit code; null at once when there is none.
        /// </summary>
        public async Task<int?> WaitForExitAsync(CancellationToken cancellationToken)
        {
            if (_process == null)
            {
                return null;
            }

            // ExitCode is read only after the wait completes. A cancelled token ends the wait with
            // an exception, and no code is returned.
            await _process.WaitForExitAsync(cancellationToken);
            return _process.ExitCode;
        }
    }
}
