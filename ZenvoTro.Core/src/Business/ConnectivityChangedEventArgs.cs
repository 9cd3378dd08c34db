using System;
using ZenvoTro.Core.Communication;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Event arguments for connectivity changes.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        /// <summary>
        ///   True if a network is available.
        /// </summary>
        public bool Connected { get; }

        /// <summary>
        ///   Creates a new instance of <see cref="ConnectivityChangedEventArgs"/>.
        /// </summary>
        /// <param name="connected">True if a network is available.</param>
        public ConnectivityChangedEventArgs(bool connected)
        {
            // Handlers only read this value; it is fixed when the instance is created.
            Connected = connected;
        }
    }
}
