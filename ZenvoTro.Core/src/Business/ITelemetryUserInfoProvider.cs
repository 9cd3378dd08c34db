/*
 * Exposes the user details that ITelemetry calls accept as an optional argument.
 */
namespace ZenvoTro.Core.Business
{
    public interface ITelemetryUserInfoProvider
    {
        TelemetryUserInfo TelemetryUserInfo { get; }
    }
}
