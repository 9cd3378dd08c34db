namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// Creates timers that can be awaited. The application registers it; no part of it asks for a timer yet.
    /// </summary>
    public interface IAwaitableTimerFactory
    {
    }
}
