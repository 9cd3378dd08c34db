/*
 * Answers proxy authentication challenges. When a request comes back with status 407, either as a
 * response or as an HttpRequestException, it asks the core proxy authenticator for credentials and
 * sends the same request once more. The proxy is found by walking the inner handler chain down to
 * the HttpClientHandler. Credentials updated elsewhere reach that proxy through the
 * authenticator's event, which the constructor subscribes to.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Communication.HttpHandlers
{
	public class ProxyAuthenticationHandler : DelegatingHandler
	{
		private readonly ILogger _logger;
		private readonly bool _onlyForSystemOrAutoProxy;
		private readonly ICoreProxyAuthenticator _coreProxyAuthenticator;

		public ProxyAuthenticationHandler(bool onlyForSystemOrAutoProxy, ICoreProxyAuthenticator coreProxyAuthenticator, ILoggerFactory loggerFactory)
		{
			_onlyForSystemOrAutoProxy = onlyForSystemOrAutoProxy;
			_coreProxyAuthenticator = coreProxyAuthenticator;
			_logger = loggerFactory.CreateLogger<ProxyAuthenticationHandler>();
			_coreProxyAuthenticator.ProxyCredentialsUpdated += CoreProxyAuthenticator_ProxyCredentialsUpdated;
		}

		private void CoreProxyAuthenticator_ProxyCredentialsUpdated(object sender, ProxyCredentialsUpdatedEventArgs e)
		{
			var proxy = GetProxy();
			if (proxy != null)
			{
				// Sets the credentials on the proxy object itself, so later requests through this
				// handler chain use them.
				proxy.Credentials = e.NewCredentials;
				_logger.Debug().WithMessage($"Proxy credentials updated on this instance ({GetHashCode()}).").Log();
			}
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			try
			{
				var response = await base.SendAsync(request, cancellationToken);
				if (response.StatusCode != HttpStatusCode.ProxyAuthenticationRequired)
					return response;

				var info = await HandleProxyAuthenticationRequiredAsync(request.RequestUri);
				// With no credentials to try, the original 407 response goes back to the caller.
				if (info == null)
					return response;

				response.Dispose();
				return await SendAgainAsync(request, info, cancellationToken);
			}
			catch (HttpRequestException ex) when (IsProxyAuthenticationRequired(ex))
			{
				var info = await HandleProxyAuthenticationRequiredAsync(request.RequestUri);
				if (info == null)
					throw;

				return await SendAgainAsync(request, info, cancellationToken);
			}
		}

		private async Task<HttpResponseMessage> SendAgainAsync(HttpRequestMessage request, CoreProxyAuthenticator.ProxyInfo info, CancellationToken cancellationToken)
		{
			var response = await base.SendAsync(request, cancellationToken);
			// Credentials are saved only when the authenticator flagged them for update and the
			// proxy accepted them; a second 407 is returned without saving.
			if (info.Update && response.StatusCode != HttpStatusCode.ProxyAuthenticationRequired)
				await _coreProxyAuthenticator.PersistProxyCredentialsAsync(info);

			return response;
		}

		private static bool IsProxyAuthenticationRequired(HttpRequestException ex)
		{
			// A 407 can surface either as the exception's own status code or inside a
			// WebException's response, so both are checked.
			return ex.StatusCode == HttpStatusCode.ProxyAuthenticationRequired || (ex.InnerException as WebException)?.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
		}

		private async Task<CoreProxyAuthenticator.ProxyInfo> HandleProxyAuthenticationRequiredAsync(Uri requestUri)
		{
			var proxy = GetProxy();

			if (proxy == null)
				return null;

			// A proxy with a profile GUID is left alone when this handler was created for system
			// or automatic proxies only.
			if (proxy.GetProfileGuid().HasValue && _onlyForSystemOrAutoProxy)
				return null;

			return await _coreProxyAuthenticator.HandleProxyAuthenticationRequiredAsync(requestUri, proxy);
		}

		private IWebProxy GetProxy()
		{
			var httpClientHandler = GetHttpClientHandler();
			if (httpClientHandler == null)
				return null;

			// Without UseProxy there is no proxy to authenticate; a handler with no proxy of its
			// own falls back to the system proxy.
			return httpClientHandler.UseProxy
				? httpClientHandler.Proxy ?? Proxy.SystemProxy
				: null;
		}

		private HttpClientHandler GetHttpClientHandler()
		{
			var currentHandler = (HttpMessageHandler) this;
			while (currentHandler != null)
			{
				if (currentHandler is HttpClientHandler httpClientHandler)
					return httpClientHandler;

				// Yields null when the chain ends at a handler that is neither an
				// HttpClientHandler nor a DelegatingHandler.
				currentHandler = (currentHandler as DelegatingHandler)?.InnerHandler;
			}

			return null;
		}
	}
}
