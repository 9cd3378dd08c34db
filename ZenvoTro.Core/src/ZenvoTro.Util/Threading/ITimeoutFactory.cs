using System;
using System.Threading;

namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// Creates timeouts.
    /// </summary>
    public interface ITimeoutFactory
    {
        /// <summary>
        /// Starts a timeout whose token is cancelled when it elapses or when <paramref name="cancellationToken"/> is.
        /// </summary>
        ITimeout Create(TimeSpan timeout, CancellationToken cancellationToken);
    }

    /// <summary>
    /// A running timeout.
    /// </summary>
    public interface ITimeout : IDisposable
    {
        CancellationToken CancellationToken { get; }

        /// <summary>
        /// Tells an elapsed timeout apart from a cancelled caller token, since both cancel
        /// CancellationToken.
        /// </summary>
        bool IsElapsed { get; }
    }
}
