using ZenvoTro.Core.Business.Asgard;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    /// Implements logic to send telemetry datas regarding the client standard user experience
    /// </summary>
    public interface ITelemetry
    {
        /// <summary>
        /// Supports only the most simple format: http://example.com/my/page/title
        /// </summary>
        /// <param name="documentTitle"></param>
        void TrackPageViewFireAndForget(string documentTitle, TelemetryUserInfo telemetryUserInfo = null);

        /// <param name="documentTitle">This is what displays in the "Name" column of the "All Pages" report</param>
        /// <param name="eventCategory">This is the typically the object that was interacted with (ex: Welcome Screen)</param>
        /// <param name="eventAction">This is the type of interaction (ex: button-click)</param>
        /// <param name="eventName">This is an optional value about the object (ex: login)</param>
        /// <param name="eventValue">This is an optional value of numeric data about the event</param>
        /// <param name="telemetryUserInfo"></param>
        void TrackEventFireAndForget(string documentTitle, string eventCategory, string eventAction, string eventName = null, double? eventValue = null, TelemetryUserInfo telemetryUserInfo = null);
    }
}
