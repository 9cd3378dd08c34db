/*
 * Keeps HTTP cookies for a client pipeline in an injected cookie store. Before each request it
 * builds a Cookie header from the stored cookies that match the request URI. After the response it
 * parses every Set-Cookie header and adds or updates the resulting cookies in the store. Matching
 * checks expiry, the secure flag, domain and path, and building the header also removes expired
 * cookies from the store. Callers can also read, set or clear the stored cookies directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Util;
using ZenvoTro.Util.Text;
using NString;

namespace ZenvoTro.Communication.HttpHandlers
{
	public class CookieHandler : DelegatingHandler
	{
		private readonly ICookieStore _cookieStore;

		public CookieHandler(ICookieStore cookieStore)
		{
			_cookieStore = cookieStore;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// Cookies are attached before the call goes down the pipeline, so handlers below this
			// one see the final Cookie header.
			SetRequestCookies(request);
			HttpResponseMessage response = null;
			try
			{
				response = await base.SendAsync(request, cancellationToken);
				ExtractResponseCookies(response);
				return response;
			}
			catch
			{
				// Disposes a response whose cookie parsing threw, so a failure after the response
				// arrived does not leak it; if the send itself threw, response is still null here.
				response?.TryDispose();
				throw;
			}
		}

		private void SetRequestCookies(HttpRequestMessage request)
		{
			var requestUri = request.RequestUri;
			var cookieHeader = GetCookieHeader(requestUri);
			// When no stored cookie matches, any Cookie header the caller set is left untouched;
			// otherwise it is replaced, not merged.
			if (cookieHeader != null)
			{
				request.Headers.Remove("Cookie");
				request.Headers.Add("Cookie", cookieHeader);
			}
		}

		private void ExtractResponseCookies(HttpResponseMessage response)
		{
			if (!response.Headers.TryGetValues("Set-Cookie", out var setCookieHeader))
				return;
			// Parsing needs the request URI for the domain check and for the default path and
			// domain, so a response without a request message adds no cookies.
			var requestUri = response.RequestMessage?.RequestUri;
			if (requestUri == null)
				return;
			var cookies = setCookieHeader.Select(x =>
				{
					return ParseCookie(x, requestUri);
				})
				.Where(cookie => cookie != null)
				.ToList();
			_cookieStore.AddOrUpdate(cookies);
		}

		private static bool IsCookieValidForRequest(Cookie cookie, Uri uri)
		{
			// Example: a cookie with path /a matches /a and /a/b, because they become /a/ and
			// /a/b/ and both start with /a/, but it does not match /ab, whose /ab/ does not.
			return !cookie.Expired
				&& (!cookie.Secure || uri.Scheme == "https")
				&& (cookie.Domain.IsNullOrEmpty() || uri.Authority.Equals(cookie.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase) || DomainMatches(uri.Host, cookie.Domain))
				&& (cookie.Path.IsNullOrEmpty() || uri.AbsolutePath.EnsureEndsWith("/").StartsWith(cookie.Path.EnsureEndsWith("/")));
		}

		private static bool DomainMatches(string host, string domain)
		{
			var cookieDomain = domain.TrimStart('.');
			if (cookieDomain.Length == 0)
				return false;
			return host.Equals(cookieDomain, StringComparison.OrdinalIgnoreCase)
				|| host.EndsWith("." + cookieDomain, StringComparison.OrdinalIgnoreCase);
		}

		public string GetCookieHeader(Uri uri)
		{
			var expiredCookies = new List<Cookie>();
			var validCookies = new List<Cookie>();
			var cookies = _cookieStore.GetCopy();
			foreach (var cookie in cookies)
			{
				// Expired cookies are collected and removed from the store after the loop, which
				// runs over a copy of the store.
				if (cookie.Expired)
					expiredCookies.Add(cookie);
				else if (IsCookieValidForRequest(cookie, uri))
					validCookies.Add(cookie);
			}

			if (expiredCookies.Any())
				_cookieStore.Remove(expiredCookies);

			if (validCookies.Any())
			{
				// Cookies with the same name, compared without case, keep only the one with the
				// longest path: for id on / and id on /api, only the /api one is sent. The header
				// reads like a=1; b=2.
				var distinctValidCookies = validCookies
					.GroupBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
					.Select(g => g.OrderByDescending(c => c.Path.Length).First());
				return string.Join("; ", distinctValidCookies.Select(c => $"{c.Name}={c.Value}"));
			}

			return null;
		}

		/// <summary>
		///     Parses a <see cref="Cookie" /> according to the syntax described here:
		///     https://tools.ietf.org/html/rfc2965#section-3.2.2
		///     https://www.ietf.org/rfc/rfc2965.txt
		/// </summary>
		private static Cookie ParseCookie(string cookieHeaderValue, Uri uri)
		{
			// The first segment gives the cookie's name and value and every later segment is an
			// attribute; if the first segment is rejected, the whole header yields null.
			var cookieNameValuePairs = cookieHeaderValue.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			Cookie cookie = null;
			var hasExpiresAttribute = false;
			foreach (var cookieNameValuePairString in cookieNameValuePairs)
			{
				if (!ParseNameValuePair(cookieNameValuePairString, out var name, out var value))
				{
					if (cookie == null)
						return null;
					// Ignore invalid name-value pair
					continue;
				}

				if (cookie == null)
				{
					try
					{
						cookie = new Cookie(name, value);
					}
					catch (CookieException)
					{
						// A cookie whose name or value is not valid is ignored
						return null;
					}
					continue;
				}

				switch (name.ToLower())
				{
					case "path":
						if (value.IsNullOrEmpty())
							continue;
						cookie.Path = value;
						break;
					case "domain":
						if (value.IsNullOrEmpty())
							continue;
						// A Domain attribute that the request host does not fall under discards
						// the whole cookie, not just the attribute.
						if (!DomainMatches(uri.Host, value))
							return null;
						cookie.Domain = value;
						break;
					case "secure":
						cookie.Secure = true;
						break;
					case "httponly":
						cookie.HttpOnly = true;
						break;
					case "expires":
						// Expires is read as an RFC 1123 date in UTC and is skipped once Max-Age
						// has been seen, so Max-Age wins in either order: when it comes after
						// Expires it overwrites the date.
						if (value.IsNullOrEmpty() || hasExpiresAttribute)
							continue;
						if (DateTime.TryParseExact(value, "R", null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var expiresValue))
							cookie.Expires = expiresValue;
						break;
					case "max-age":
						if (value.IsNullOrEmpty() || !int.TryParse(value, out var deltaSecondsValue))
							continue;
						// A zero or negative Max-Age sets the expiry to the Unix epoch, so the
						// cookie counts as expired and is removed on the next header build.
						cookie.Expires = deltaSecondsValue <= 0 ? DateTime.UnixEpoch : DateTime.UtcNow.AddSeconds(deltaSecondsValue);
						hasExpiresAttribute = true;
						break;
					// Unrecognized attribute; ignore it
					default:
						continue;
				}
			}

			if (cookie != null)
			{
				if (cookie.Path.IsNullOrEmpty())
					cookie.Path = uri.AbsolutePath.Substring(0, Math.Max(1, uri.AbsolutePath.LastIndexOf('/')));
				if (cookie.Domain.IsNullOrEmpty())
					cookie.Domain = uri.Authority;
			}

			return cookie;
		}

		private static bool ParseNameValuePair(string input, out string name, out string value)
		{
			name = null;
			value = null;
			var nvp = input.Split(new[] {'='}, 2);
			if (nvp.Length < 1)
				return false;
			name = nvp[0].Trim();
			if (nvp.Length > 1)
				value = nvp[1].Trim();
			return true;
		}

		public void ClearCookies()
		{
			_cookieStore.Clear();
		}

		public IReadOnlyCollection<Cookie> GetCookies()
		{
			return _cookieStore.GetCopy();
		}

		public void SetCookies(params Cookie[] cookies)
		{
			_cookieStore.AddOrUpdate(cookies);
		}
	}
}
