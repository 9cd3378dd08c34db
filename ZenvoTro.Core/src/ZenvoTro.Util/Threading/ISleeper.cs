using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// Waits asynchronously.
    /// </summary>
    public interface ISleeper
    {
        /// <summary>
        /// Sleeper ends the task as cancelled when the token is cancelled.
        /// </summary>
        Task SleepAsync(TimeSpan delay, CancellationToken cancellationToken);
    }
}
