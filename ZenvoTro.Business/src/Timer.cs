/*
 * Wraps System.Timers.Timer as an ITimer and forwards each Elapsed tick with the inner timer as
 * sender. AutoReset keeps the timer firing every Delay until Stop is called.
 */
using System;
using ZenvoTro.Core;

namespace ZenvoTro.Business
{
    public class Timer : ITimer
    {
        readonly System.Timers.Timer _timer;

        public Timer()
        {
            _timer = new System.Timers.Timer();
            _timer.BeginInit();
            _timer.AutoReset = true;
            _timer.Elapsed += ElapsedWatcher;
            _timer.EndInit();
        }

        void ElapsedWatcher(object sender, System.Timers.ElapsedEventArgs e)
        {
            Elapsed?.Invoke(sender, e);
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public TimeSpan Delay
        {
            get => TimeSpan.FromMilliseconds(_timer.Interval);
            // Delay maps to Interval in milliseconds, so 1.5 seconds becomes 1500.
            set => _timer.Interval = value.TotalMilliseconds;
        }

        public event EventHandler Elapsed;
    }
}
