using System;

namespace ZenvoTro.Util
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the object, if any, ignoring what its disposal throws.
        /// </summary>
        public static void TryDispose(this IDisposable disposable)
        {
            // A null receiver is allowed, since an extension method can be called on null.
            try
            {
                disposable?.Dispose();
            }
            catch (Exception)
            {
                // Disposal runs while handling another outcome, which must not be replaced.
            }
        }
    }
}
