using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Core.Update
{
    /// <summary>
    /// Installs a downloaded update.
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// Checks the downloaded installer before it is run; throws when it must not be run.
        /// </summary>
        Task PrepareAsync(string updaterPath, UpdateInfo versionInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Runs the installer.
        /// </summary>
        Task ExecuteAsync(string updaterPath, UpdateInfo versionInfo, CancellationToken cancellationToken);
    }
}
