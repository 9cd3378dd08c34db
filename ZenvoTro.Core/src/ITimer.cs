/*
 * Startable timer with an adjustable delay that raises Elapsed.
 */
using System;

namespace ZenvoTro.Core
{
    public interface ITimer
    {
        void Start();
        void Stop();
        TimeSpan Delay { get; set; }
        event EventHandler Elapsed;
    }
}
