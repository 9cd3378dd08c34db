using System;
using System.Threading;

namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// Creates timeouts on the system clock.
    /// </summary>
    public class TimeoutFactory : ITimeoutFactory
    {
        public ITimeout Create(TimeSpan timeout, CancellationToken cancellationToken)
        {
            return new ElapsingTimeout(timeout, cancellationToken);
        }

        private class ElapsingTimeout : ITimeout
        {
            private readonly CancellationTokenSource _timer;
            private readonly CancellationTokenSource _linked;

            public ElapsingTimeout(TimeSpan timeout, CancellationToken cancellationToken)
            {
                _timer = new CancellationTokenSource(timeout);
                _linked = CancellationTokenSource.CreateLinkedTokenSource(_timer.Token, cancellationToken);
            }

            public CancellationToken CancellationToken => _linked.Token;

            /// <summary>
            /// Reads the timer alone, so cancellation by the caller's token is not reported as
            /// elapsed.
            /// </summary>
            public bool IsElapsed => _timer.IsCancellationRequested;

            public void Dispose()
            {
                // Disposing the linked source removes its registration on the caller's token,
                // which may outlive this timeout.
                _linked.Dispose();
                _timer.Dispose();
            }
        }
    }
}
