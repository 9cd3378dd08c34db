using System.Windows;
using Unity.Interception.InterceptionBehaviors;
using Unity.Interception.PolicyInjection.Pipeline;

namespace SelbeVia.App.Services
{
    /// <summary>
    /// Runs each call of the intercepted interface on the thread of the application's dispatcher.
    /// </summary>
    public class DispatcherInterceptor : IInterceptionBehavior
    {
        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext)
        {
            // Dispatcher.Invoke is synchronous, so the caller waits for the result. A call made on
            // the UI thread runs directly.
            return Application.Current.Dispatcher.Invoke(() => getNext()(input, getNext));
        }
    }
}
