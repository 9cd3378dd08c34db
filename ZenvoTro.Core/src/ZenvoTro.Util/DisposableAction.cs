using System;
using System.Threading;

namespace ZenvoTro.Util
{
    /// <summary>
    /// Runs an action once, when disposed.
    /// </summary>
    public class DisposableAction : IDisposable
    {
        private Action _action;

        public DisposableAction(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            // Exchange takes and clears the action in one step, so repeated or concurrent calls
            // run it at most once.
            Interlocked.Exchange(ref _action, null)?.Invoke();
        }
    }
}
