using System;
using System.Collections.Generic;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    ///   Provides read-only access to the server connection settings.
    /// </summary>
    public interface IReadOnlyServerSettings
    {
        /// <summary>
        ///   Gets whether the server certificate check is bypassed.
        /// </summary>
        bool BypassServerCertificateCheck { get; }

        /// <summary>
        ///   Gets whether websocket is disabled.
        /// </summary>
        bool DisableWebsocket { get; }

        /// <summary>
        ///   Gets whether the "Expect: 100-continue" header is disabled.
        /// </summary>
        bool DisableExpect100Continue { get; }

        /// <summary>
        ///   Gets the server URL.
        /// </summary>
        string ServerUrl { get; }

        /// <summary>
        ///   Gets the id of the selected proxy profile, or <c>null</c> for none.
        /// </summary>
        Guid? ProxyProfile { get; }

        /// <summary>
        ///   Gets the workspace.
        /// </summary>
        string Workspace { get; }

        /// <summary>
        ///   Gets the proxy profiles.
        /// </summary>
        IReadOnlyCollection<ProxyProfile> Profiles { get; }

        /// <summary>
        ///   Gets the credentials of the system proxies.
        /// </summary>
        IReadOnlyCollection<SystemProxyCredentials> SystemProxyCredentials { get; }

        /// <summary>
        ///   Gets the bandwidth settings.
        /// </summary>
        BandwidthSettings Bandwidth { get; }
    }
}
