using System;
using System.Net.NetworkInformation;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Network change monitoring, based on network address change notifications.
    /// </summary>
    public class NetworkStatusMonitor : INetworkStatusMonitor, IDisposable
    {
        static NetworkStatusMonitor()
        {
            // Using a static handler for the native code library, so we don't need to manage the lifetime of native handles when events occur.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }
        
        /// <summary>
        /// Instances subscribe here rather than to NetworkChange, so the framework event only ever
        /// holds one static handler.
        /// </summary>
        private static event EventHandler NetworkAddressChanged;

        private static void NetworkChange_NetworkAddressChanged(object sender, System.EventArgs e)
        {
            // The sender is null because this event is shared by all instances.
            NetworkAddressChanged?.Invoke(null, EventArgs.Empty);
        }

        public NetworkStatusMonitor()
        {
            NetworkAddressChanged += OnNetworkAddressChanged;
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            OnConnectionStatusChanged();
        }

        public event EventHandler NetworkStatusChanged;

        protected virtual void OnConnectionStatusChanged()
        {
            NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Required: the static event keeps each subscribed instance alive until it is disposed.
        /// </summary>
        public void Dispose()
        {
            NetworkAddressChanged -= OnNetworkAddressChanged;
        }
    }
}
