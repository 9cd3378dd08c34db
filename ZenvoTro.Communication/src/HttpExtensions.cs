/*
 * Extension helpers for System.Net.Http that read a header's first value, chain delegating
 * handlers into a pipeline, keep typed values in a request's property bag and turn a non-success
 * status into an exception, either returned or thrown.
 */
using System.Linq;
using System.Net.Http;

namespace ZenvoTro.Communication
{
    internal static class HttpExtensions
    {
        public static string GetValueOrDefault(this System.Net.Http.Headers.HttpHeaders headers, string name)
        {
            // Returns only the first value when the header repeats, and null when the header is
            // absent.
            if (headers.TryGetValues(name, out var values))
            {
                return values.First();
            }
            return null;
        }

        public static HttpMessageHandler DecorateWith(this HttpMessageHandler handler, DelegatingHandler delegatingHandler)
        {
            if (delegatingHandler == null)
            {
                return handler;
            }
            delegatingHandler.InnerHandler = handler;
            return delegatingHandler;
        }

        /// <summary>
        /// Aggregate wraps the result so far with each handler in turn, so the last one becomes
        /// outermost: [A, B] around H gives B, then A, then H. Null entries are skipped by the
        /// single-handler overload.
        /// </summary>
        public static HttpMessageHandler DecorateWith(this HttpMessageHandler handler, System.Collections.Generic.IEnumerable<DelegatingHandler> delegatingHandlers)
        {
            return delegatingHandlers.Aggregate(handler, DecorateWith);
        }
        
        public static HttpRequestMessage SetProperty<T>(this HttpRequestMessage request, string propertyName, T value)
        {
            // Overwrites any value already stored under the same key, and returns the request so
            // calls can be chained.
            request.Properties[propertyName] = value;
            return request;
        }

        public static T GetPropertyOrDefault<T>(this HttpRequestMessage request, string propertyName, T defaultValue = default)
        {
            if (request.Properties.TryGetValue(propertyName, out object value))
            {
                // The cast throws if the stored object is not a T.
                return (T) value;
            }
            return defaultValue;
        }
        
        public static HttpRequestException GetException(this HttpResponseMessage response)
        {
            try
            {
                response.EnsureSuccessStatusCode();
                // Hands back the exception EnsureSuccessStatusCode would throw instead of throwing
                // it; null means success.
                return null;
            }
            catch (HttpRequestException ex)
            {
                return ex;
            }
        }

        public static HttpResponseMessage EnsureSuccessStatusCodeWithoutDisposingContent(
            this HttpResponseMessage response)
        {
            // Code copied from HttpResponseExtensions.EnsureSuccessStatusCode, except this one doesn't
            // dispose the message content; doing so breaks scenarios with kept-alive connections, because
            // after disposing the content, ASP.NET closes their connection meaning the request cannot
            // be retried on the same (kept-alive) connection...
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Request status code ({response.StatusCode}) does not indicate success.");
            }

            // Returns the same response so the call can be chained.
            return response;
        }
    }
}
