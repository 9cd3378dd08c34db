using System;

namespace ZenvoTro.Util
{
    public static class CancellationExtensions
    {
        /// <summary>
        /// Tells whether the exception reports a cancellation.
        /// </summary>
        public static bool IsCancellation(this Exception exception)
        {
            // Also true for TaskCanceledException, which derives from OperationCanceledException.
            return exception is OperationCanceledException;
        }
    }
}
