/*
 * Implements ITimeService by reading the system clock on every access.
 */
using System;

namespace ZenvoTro.Core
{
    /// <summary>
    /// Gives the system clock.
    /// </summary>
    public class SystemTimeService : ITimeService
    {
        public DateTime UtcNow => DateTime.UtcNow;

        public DateTimeOffset Now => DateTimeOffset.Now;

        /// <summary>
        /// Milliseconds since system start, which wraps to negative after about 24.9 days.
        /// </summary>
        public int TickCount => Environment.TickCount;
    }
}
