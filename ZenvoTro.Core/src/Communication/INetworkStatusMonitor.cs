/*
 * Disposable source of an event raised when network status changes.
 */
using System;

namespace ZenvoTro.Core.Communication
{
    public interface INetworkStatusMonitor : IDisposable
    {
        event EventHandler NetworkStatusChanged;
    }
}
