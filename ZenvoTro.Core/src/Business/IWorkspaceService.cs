using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Workspace specifig stuffs
    /// </summary>
    public interface IWorkspaceService
    {
        WorkspaceInfo WorkspaceInfo { get; }

        /// <summary>
        /// WorkspaceInfo and WebAppUrl are read after this; IsInitialized reports whether it has
        /// run.
        /// </summary>
        Task InitializeWorkspaceInformationAsync(string workspaceName, CancellationToken cancellationToken);

        /// <summary>
        /// forceNewApp is passed through to request a new app URL.
        /// </summary>
        Uri GetAuthenticatedWebAppUrl(bool forceNewApp);

        /// <summary>
        /// The URL of the web app
        /// </summary>
        string WebAppUrl { get; }

        bool IsInitialized { get; }
    }
}
