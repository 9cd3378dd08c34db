using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// Waits on the system clock.
    /// </summary>
    public class Sleeper : ISleeper
    {
        public Task SleepAsync(TimeSpan delay, CancellationToken cancellationToken)
        {
            // A negative delay other than -1 ms throws ArgumentOutOfRangeException; an already
            // cancelled token gives a cancelled task.
            return Task.Delay(delay, cancellationToken);
        }
    }
}
