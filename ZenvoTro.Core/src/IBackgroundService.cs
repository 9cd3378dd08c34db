/*
 * Startable, stoppable service that reports whether it is running.
 */
namespace ZenvoTro.Core
{
    public interface IBackgroundService
    {
        void Start();
        void Stop();
        bool IsRunning { get; }
    }
}
