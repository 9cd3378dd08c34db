using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using System;

namespace ZenvoTro.Business
{
	/// <summary>
	/// A dummy implementation of <see cref="ITelemetry"/>.
	/// </summary>
	/// <seealso cref="ITelemetry" />
	public class DummyTelemetry : ITelemetry
	{
		/// <inheritdoc />
		public void TrackPageViewFireAndForget(String documentTitle, TelemetryUserInfo telemetryUserInfo = null)
		{ }

		/// <inheritdoc />
		public void TrackEventFireAndForget(String documentTitle, String eventCategory, String eventAction, String eventName = null, Double? eventValue = null, TelemetryUserInfo telemetryUserInfo = null)
		{ }
	}
}
