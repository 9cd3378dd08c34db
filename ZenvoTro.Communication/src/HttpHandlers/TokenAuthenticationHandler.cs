/*
 * Adds an Authorization header with the scheme Token to each request, reading the manager's
 * current token at send time; when that token is null or empty, the request's existing
 * Authorization header is left as it is.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core.Business;
using NString;

namespace ZenvoTro.Communication.HttpHandlers
{
	public class TokenAuthenticationHandler : DelegatingHandler
	{
		private readonly ITokenAuthenticationManager _tokenAuthenticationManager;

		public TokenAuthenticationHandler(ITokenAuthenticationManager tokenAuthenticationManager)
		{
			_tokenAuthenticationManager = tokenAuthenticationManager;
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var token = _tokenAuthenticationManager.GetCurrentToken();

			if (!token.IsNullOrEmpty())
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Token", token);
			}

			return base.SendAsync(request, cancellationToken);
		}

	}
}
