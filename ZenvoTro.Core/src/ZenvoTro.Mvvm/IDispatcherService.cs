using System;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Runs actions on the user interface thread.
    /// </summary>
    public interface IDispatcherService
    {
        /// <summary>
        /// Runs the action on the user interface thread and waits for it.
        /// </summary>
        void Invoke(Action action);

        /// <summary>
        /// Queues the action on the user interface thread without waiting for it.
        /// </summary>
        void BeginInvoke(Action action);
    }
}
