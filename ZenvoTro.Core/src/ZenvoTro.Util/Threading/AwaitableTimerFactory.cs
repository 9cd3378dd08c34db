namespace ZenvoTro.Util.Threading
{
    /// <summary>
    /// The registered <see cref="IAwaitableTimerFactory"/>.
    /// </summary>
    public class AwaitableTimerFactory : IAwaitableTimerFactory
    {
    }
}
