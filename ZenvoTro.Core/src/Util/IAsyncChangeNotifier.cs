using System;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Util
{
    /// <summary>
    /// Notifies a change to handlers that may handle it asynchronously.
    /// </summary>
    public interface IAsyncChangeNotifier
    {
        event EventHandler<AsyncEventArgs> Changed;
        /// <summary>
        /// The returned task completes once every handler's deferral is disposed.
        /// </summary>
        Task RaiseChangedAsync(object sender);
    }
}
