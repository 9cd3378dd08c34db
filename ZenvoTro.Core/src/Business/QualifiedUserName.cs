using System;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Provides a mean to identify an user for a specific server and workspace.
    /// </summary>
    public class QualifiedUserName
    {
        /// <summary>
        /// Creates a new qualified name.
        /// </summary>
        /// <param name="name">User name.</param>
        /// <param name="workspace">Workspace.</param>
        /// <param name="serverHostName">Server host name.</param>
        public QualifiedUserName(string name, string workspace, string serverHostName)
        {
            // All three parts are required. Null throws, but empty strings are accepted.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
            ServerHostName = serverHostName ?? throw new ArgumentNullException(nameof(serverHostName));
        }

        /// <summary>
        /// User name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Worspace.
        /// </summary>
        public string Workspace { get; }

        /// <summary>
        /// Server host name.
        /// </summary>
        public string ServerHostName { get; }

        /// <summary>
        /// User name qualified by the workspace: name@workspace.
        /// </summary>
        public string QualifiedName => string.Join( "@", Name, Workspace );

        /// <summary>
        /// User name qualified by the workspace and the server host name: name@workspace@hostname.
        /// </summary>
        public string ServerQualifiedName => string.Join( "@", Name, Workspace, ServerHostName );
    }
}
