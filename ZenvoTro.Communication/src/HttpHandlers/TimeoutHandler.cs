/*
 * Limits each request to RequestTimeout, 100 seconds unless changed, unless the request sets the
 * disable property to true. A timeout that runs out is rethrown as an HttpRequestException
 * wrapping a WebException with Timeout status. Cancellation by the caller still surfaces as
 * OperationCanceledException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Communication.HttpHandlers
{
	public class TimeoutHandler : DelegatingHandler
	{
		public const string DisableTimeoutPropertyKey = "ZenvoTro.Communication.HttpHandlers.TimeoutHandler.DisableTimeout";
		private readonly ITimeoutFactory _timeoutFactory;

		public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(100);

		public TimeoutHandler(ITimeoutFactory timeoutFactory)
		{
			_timeoutFactory = timeoutFactory;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			ITimeout timeout = null;
			var cancellationTokenOfRequest = cancellationToken;
			if (IsTimeoutEnabled(request))
			{
				// The timeout is created from the caller's token, and the timeout's own token is
				// passed to the rest of the pipeline in its place.
				timeout = _timeoutFactory.Create(RequestTimeout, cancellationToken);
				cancellationTokenOfRequest = timeout.CancellationToken;
			}

			// A using block accepts null, so the path with the timeout disabled needs no separate
			// branch.
			using (timeout)
			{
				try
				{
					return await base.SendAsync(request, cancellationTokenOfRequest);
				}
				catch (OperationCanceledException) when (timeout != null && timeout.IsElapsed)
				{
					// DEDUPCO-4027: We throw an exception what mimics one that we would get if the request would have normally timed-out, to maintain compatibility with the rest of the code
					var webException = new WebException("The request failed because its send timeout has been reached.", WebExceptionStatus.Timeout);
					throw new HttpRequestException(webException.Message, webException);
				}
			}
		}

		private static bool IsTimeoutEnabled(HttpRequestMessage request)
		{
			return !request.GetPropertyOrDefault(DisableTimeoutPropertyKey, false);
		}
	}
}
