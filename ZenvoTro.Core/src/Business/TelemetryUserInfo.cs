using ZenvoTro.Core.Business.Asgard;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Every value is fixed at construction except ServerHostName, which has a public setter.
    /// </summary>
    public class TelemetryUserInfo : ITelemetryUserInfoProvider
    {
        public TelemetryUserInfo(string userId, UserType? userType, string workspace, string serverHostName)
        {
            UserId = userId;
            UserType = userType;
            Workspace = workspace;
            ServerHostName = serverHostName;
        }

        /// <summary>
        ///   Hashed user id.
        /// </summary>
        public string UserId { get; }

        /// <summary>
        ///   The type of user.
        /// </summary>
        public UserType? UserType { get; }

        /// <summary>
        ///   The workspace of the user.
        /// </summary>
        public string Workspace { get; }

        /// <summary>
        ///   The hostname of the server.
        /// </summary>
        public string ServerHostName { get; set; }

        /// <summary>
        /// The instance is its own provider, so it can be passed wherever an
        /// ITelemetryUserInfoProvider is expected.
        /// </summary>
        TelemetryUserInfo ITelemetryUserInfoProvider.TelemetryUserInfo => this;
    }
}
