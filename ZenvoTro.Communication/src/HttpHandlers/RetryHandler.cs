/*
 * Resends a request after network errors, and after 503 or 429 answers that carry a Retry-After
 * header, and reports connectivity changes through an event. A network error marks the connection
 * lost and waits on a connection awaiter, built from the service passed to Initialize, before
 * resending; any response marks the connection present. Both kinds of retry share one counter, so
 * a request is sent at most four times. The TrackConnectionState request property, true by
 * default, can turn off these state updates.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Communication.HttpHandlers
{
	public class RetryHandler : DelegatingHandler
	{
		public const string RetryPolicyPropertyKey = "ZenvoTro.Communication.RetryPolicy";
		public const string TrackConnectionStatePropertyKey = "ZenvoTro.Communication.TrackConnectionState";

		public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
		private readonly ILogger _logger;
		private readonly IConnectionAwaiterFactory _connectionAwaiterFactory;
		private readonly ISleeper _sleeper;
		private readonly ITimeService _timeService;
		private IServerConnectivityDetectionService _serverConnectivityDetectionService;
		private readonly object _serverConnectivityDetectionServiceLocker = new object();

		/// <summary>
		/// Null until the first outcome is seen, so the first success logs set rather than
		/// restored; events fire only when the value changes.
		/// </summary>
		private bool? _isConnected = null;

		/// <summary>
		/// How many times a request is sent again after a network error or a 503/429 answer with Retry-After.
		/// </summary>
		public const int MaxRetryCount = 3;

		public RetryHandler(IConnectionAwaiterFactory connectionAwaiterFactory, ISleeper sleeper, ITimeService timeService, ILoggerFactory loggerFactory)
		{
			_connectionAwaiterFactory = connectionAwaiterFactory;
			_sleeper = sleeper;
			_timeService = timeService;
			_logger = loggerFactory.CreateLogger<RetryHandler>();
		}

		public void Initialize(IServerConnectivityDetectionService serverConnectivityDetectionService)
		{
			lock (_serverConnectivityDetectionServiceLocker)
			{
				// Only one detection service may be set per instance; a second call throws.
				if (this._serverConnectivityDetectionService != null)
					throw new InvalidOperationException("Already initialized.");

				this._serverConnectivityDetectionService = serverConnectivityDetectionService;
			}
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			bool trackConnectionState = request.GetPropertyOrDefault(TrackConnectionStatePropertyKey, true);
			IConnectionAwaiter connectionAwaiter = null;
			try
			{
				for (int retry = 0; ; retry++)
				{
					HttpResponseMessage response;
					try
					{
						response = await base.SendAsync(request, cancellationToken);
					}
					catch (Exception ex) when (ex.IsNetworkRelatedError() && !cancellationToken.IsCancellationRequested)
					{
						if (trackConnectionState)
							SetConnectionLost(ex);
						// With MaxRetryCount 3, an error on try 0, 1 or 2 leads to a wait and a
						// resend, and an error on try 3 is rethrown.
						if (retry >= MaxRetryCount)
							throw;

						// The awaiter is created at most once per request and disposed in the
						// finally block; the loop resends whatever the wait returns.
						connectionAwaiter = connectionAwaiter ?? _connectionAwaiterFactory.GetConnectionAwaiter(_serverConnectivityDetectionService);
						await WaitForConnectionAsync(connectionAwaiter, trackConnectionState, cancellationToken);
						continue;
					}

					if (trackConnectionState)
						SetConnectionPresent();

					bool mayRetryAfter = retry < MaxRetryCount && (response.StatusCode == HttpStatusCode.ServiceUnavailable || response.StatusCode == HttpStatusCode.TooManyRequests);
					TimeSpan? retryAfterDelay = mayRetryAfter ? GetRetryAfterDelay(response) : null;
					// Any other status, a missing or unusable Retry-After header, or a used-up
					// retry count returns the response unchanged.
					if (retryAfterDelay == null)
						return response;

					_logger.Info().WithMessage($"The server answered {(int)response.StatusCode}; sending the request again in {retryAfterDelay.Value}").Log();
					response.Dispose();
					await _sleeper.SleepAsync(retryAfterDelay.Value, cancellationToken);
				}
			}
			finally
			{
				connectionAwaiter?.Dispose();
			}
		}

		private async Task<bool> WaitForConnectionAsync(IConnectionAwaiter connectionAwaiter, bool trackConnectionState, CancellationToken cancellationToken)
		{
			var connectionCheckResult = await connectionAwaiter.WaitAsync(cancellationToken);
			if (connectionCheckResult)
			{
				if (trackConnectionState)
					SetConnectionPresent();
				return true;
			}
			return false;
		}

		private TimeSpan? GetRetryAfterDelay(HttpResponseMessage response)
		{
			if (!(response.Headers.RetryAfter is RetryConditionHeaderValue retryAfter))
				return null;

			if (retryAfter.Delta != null)
				return retryAfter.Delta.Value;

			if (retryAfter.Date == null)
				return null;

			DateTimeOffset retryAfterDate = retryAfter.Date.Value;
			var utcNow = _timeService.UtcNow;

			// A date 10 seconds ahead gives a 10-second delay; a date already past gives zero, so
			// the request is sent again at once.
			return utcNow >= retryAfterDate ? TimeSpan.Zero : retryAfterDate - utcNow;
		}

		private void SetConnectionLost(Exception ex)
		{
			if (_isConnected != false)
			{
				_logger.Error().WithException(ex).WithMessage("Connection has been lost").Log();
				_isConnected = false;
				ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(false));
			}
		}

		private void SetConnectionPresent()
		{
			if (_isConnected != true)
			{
				_logger.Info().WithMessage("Connection has been " + (_isConnected.HasValue ? "restored" : "set")).Log();
				_isConnected = true;
				ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(true));
			}
		}
	}
}
