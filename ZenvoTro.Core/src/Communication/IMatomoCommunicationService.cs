/*
 * Sends page views and events to Matomo, each tagged with document title, workspace, visitor id,
 * user id, server and an optional user type.
 */
using ZenvoTro.Core.Business.Asgard;
using System.Threading;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Communication
{
    public interface IMatomoCommunicationService
    {
        Task TrackPageViewAsync(string documentTitle, string workspace, string visitorId, string userId, string server, UserType? userType, CancellationToken cancellationToken);

        /// <summary>
        /// The event fields match ITelemetry.TrackEventFireAndForget: category, action, optional
        /// name and optional numeric value.
        /// </summary>
        Task TrackEventAsync(string documentTitle, string workspace, string visitorId, string userId, string server, UserType? userType, string eventCategory, string eventAction, string eventName, double? eventValue, CancellationToken cancellationToken);

        Task InitializeAsync();
    }
}
