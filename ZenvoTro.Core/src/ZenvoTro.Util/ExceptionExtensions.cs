using System;
using System.Runtime.ExceptionServices;

namespace ZenvoTro.Util
{
    /// <summary>
    /// Contains exception extension methods.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Appends the type and message of the exception, and of its inner exceptions, to a message shown to the user.
        /// </summary>
        public static string ConstructHonestDefaultMessage(this Exception exception, string defaultMessage)
        {
            var message = defaultMessage;
            // Follows InnerException only, so an AggregateException lists just its first inner
            // exception.
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                // One line per exception, e.g. "Failed" then "IOException: Disk full".
                message += $"{Environment.NewLine}{ex.GetType().Name}: {ex.Message}";
            }

            return message;
        }

        /// <summary>
        /// Throws the exception again, keeping the stack trace it was first thrown with.
        /// </summary>
        public static void Rethrow(this Exception exception)
        {
            // Never returns normally.
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
