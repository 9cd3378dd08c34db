using System;
using System.Runtime.ExceptionServices;

namespace ZenvoTro.Util
{
    /// <summary>
    /// Throws a caught exception again.
    /// </summary>
    public static class ExceptionRethrowExtensions
    {
        /// <summary>
        /// Throws the exception again, keeping the stack trace it was first thrown with.
        /// </summary>
        public static void Rethrow(this Exception exception)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
