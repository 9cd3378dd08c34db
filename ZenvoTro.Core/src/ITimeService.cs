/*
 * Clock abstraction giving UTC time, local offset time and a tick count.
 */
using System;

namespace ZenvoTro.Core
{
    public interface ITimeService
    {
        DateTime UtcNow { get; }
        DateTimeOffset Now { get; }
        int TickCount { get; }
    }
}
