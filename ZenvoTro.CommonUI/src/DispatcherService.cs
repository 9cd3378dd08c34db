using System;
using System.Windows;
using System.Windows.Threading;
using ZenvoTro.Mvvm;

namespace ZenvoTro.CommonUI
{
    /// <summary>
    /// Runs actions on the thread of the application's dispatcher.
    /// </summary>
    public class DispatcherService : IDispatcherService
    {
        private static Dispatcher Dispatcher => Application.Current.Dispatcher;

        /// <summary>
        /// Blocks until the action has run on the dispatcher thread.
        /// </summary>
        public void Invoke(Action action)
        {
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Queues the action and returns at once.
        /// </summary>
        public void BeginInvoke(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }
    }
}
