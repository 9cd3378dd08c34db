/*
 * Builds the delegating handlers of the HTTP pipeline. Most of them, and their dependencies, are
 * resolved from the Unity container, while the cookie handler is built directly around the store
 * the caller passes in.
 */
using System.Net.Http;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util.Threading;
using Unity;

namespace ZenvoTro.Communication.HttpHandlers
{
	public class HttpHandlerFactory : IHttpHandlerFactory
	{
		private readonly IUnityContainer _container;

		public HttpHandlerFactory(IUnityContainer container)
		{
			_container = container;
		}

		public ProxyAuthenticationHandler CreateProxyAuthenticationHandler(bool onlyForSystemOrAutoProxy)
		{
			return new ProxyAuthenticationHandler(onlyForSystemOrAutoProxy, _container.Resolve<ICoreProxyAuthenticator>(), _container.Resolve<ILoggerFactory>());
		}

		public RetryHandler CreateRetryHandler(IServerConnectivityDetectionService communicationService)
		{
			// Initialize throws when called twice on one instance, so this needs the container to
			// return a fresh RetryHandler on each resolve.
			var retryHandler = _container.Resolve<RetryHandler>();
			retryHandler.Initialize(communicationService);
			return retryHandler;
		}

		public CookieHandler CreateCookieHandler(ICookieStore cookieStore)
		{
			return new CookieHandler(cookieStore);
		}

		public AuthenticationHandler CreateAuthenticationHandler()
		{
			return _container.Resolve<AuthenticationHandler>();
		}

		public TimeoutHandler CreateTimeoutHandler()
		{
			return _container.Resolve<TimeoutHandler>();
		}
	}
}
