/*
 * Builds an HttpRequestMessage from a request object whose type carries [HttpRequest], header and
 * content attributes. Those attributes are read by reflection once per type and cached. Each call
 * fills the route template with escaped property values and prefixes the resolved API context. It
 * then either sets every property as a query parameter or serializes the whole request as the
 * body. Header templates are formatted against the request, and the optional custom-header
 * interfaces run after the attribute headers.
 */
using NString;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Collections.Concurrent;
using System.Reflection;
using System.Linq;
using System.Net.Http.Headers;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenvoTro.Communication
{
    public class RequestHelper : IRequestHelper
    {
        private readonly IApiContextResolver _apiContextResolver;

        public RequestHelper(IApiContextResolver apiContextResolver)
        {
            _apiContextResolver = apiContextResolver;
        }

        public HttpRequestMessage CreateHttpRequest(IRequest request, JsonMediaTypeFormatter jsonMediaTypeFormatter, Func<HttpMethod, string, HttpRequestMessage> requestMessagFactory)
        {
            Type requestType = request.GetType();
            HttpRequestMetadata metadata = GetOrAddRequestMetadata(requestType);

            string path = FormatEscaped(metadata.Path, request);
            // The context prefix is joined as is, so any separating slash must come from the
            // context or the template.
            string courtePath = _apiContextResolver.ResolveApiContext(metadata.ContextName) + path;
            string longPath = metadata.HandleRequestPropertiesAs == HandleRequestPropertiesAs.QueryString ? OverrideQueryParams(courtePath, request) : courtePath;

            HttpRequestMessage requestMessage = requestMessagFactory(metadata.Method, longPath);

            foreach (var requestHeaderAttribute in metadata.Headers)
            {
                string value = StringTemplate.Format(requestHeaderAttribute.Value, request, true);
                // Headers whose template formats to blank text are left out.
                if (!value.IsNullOrWhiteSpace())
                {
                    requestMessage.Headers.Add(requestHeaderAttribute.Name, value);
                }
            }

            if (metadata.HandleRequestPropertiesAs == HandleRequestPropertiesAs.Body)
            {
                // Body content defaults to application/json unless the type has [HttpContentType].
                string contentType = metadata.ContentType ?? "application/json";
                var objectContent = new ObjectContent(requestType, request, jsonMediaTypeFormatter, contentType);

                foreach (var httpContentHeaderAttribute in metadata.ContentHeaders)
                {
                    string value = StringTemplate.Format(httpContentHeaderAttribute.Value, request, true);
                    if (!value.IsNullOrWhiteSpace())
                    {
                        objectContent.Headers.Add(httpContentHeaderAttribute.Name, value);
                    }
                }
                (request as IHasCustomContentHeaders)?.AddCustomContentHeaders(objectContent);

                requestMessage.Content = objectContent;
            }

            (request as IHasCustomHeaders)?.AddCustomHeaders(requestMessage);

            return requestMessage;
        }

        /// <summary>
        /// Matches a doubled brace, or a single-brace placeholder that contains no braces.
        /// </summary>
        private static readonly Regex _placeholderRegex = new Regex(@"\{\{|\}\}|\{[^{}]*\}");

        /// <summary>
        /// Fills the placeholders of a route template with the URL-escaped values of the request.
        /// </summary>
        private static string FormatEscaped(string template, IRequest request)
        {
            // Doubled braces become literal single braces, and each placeholder is formatted on
            // its own and then escaped. For template "items/{Id}/x{{y}}" with Id "a b", the result
            // is "items/a%20b/x{y}".
            return _placeholderRegex.Replace(template, m => m.Value == "{{" || m.Value == "}}" ? m.Value.Substring(1) : Uri.EscapeDataString(StringTemplate.Format(m.Value, request, true)));
        }

        /// <summary>
        /// Every public property not marked [JsonIgnore] is set in the query under its JSON name.
        /// This overwrites a same-named parameter already in uri and includes properties the path
        /// template used. A property is left out only if it equals its type's default and its
        /// [JsonProperty] says DefaultValueHandling.Ignore; otherwise a null becomes an empty value
        /// through Convert.ToString.
        /// </summary>
        internal static string OverrideQueryParams(string uri, IRequest request)
        {
            // The host only anchors relative paths; just PathAndQuery is returned, so the host
            // never appears in the result.
            var baseUri = new Uri("http://example.com");
            Type requestType = request.GetType();

            Uri finalUri = new Uri(baseUri, uri);   // Needed for relative URIs otherwise the QueryString method will throw a "Invalid URI: The URI is empty."
            NameValueCollection queryParams = finalUri.ParseQueryString();

            foreach (PropertyInfo property in requestType.GetProperties())
            {
                JsonIgnoreAttribute jsonIgnoreAttribute = property.GetCustomAttribute<JsonIgnoreAttribute>();

                if (jsonIgnoreAttribute != null)
                {
                    continue;
                }

                string jsonPropertyName = property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? property.Name;

                var propertyValue = property.GetValue(request);
                bool valueIsDefault = Equals(propertyValue, GetDefaultValue(property.PropertyType));
                bool ignoreEmpty = property.GetCustomAttribute<JsonPropertyAttribute>()?.DefaultValueHandling == DefaultValueHandling.Ignore;

                if (!valueIsDefault || !ignoreEmpty)
                {
                    queryParams[jsonPropertyName] = Convert.ToString(propertyValue, CultureInfo.InvariantCulture);
                }
            }

            string query = queryParams.ToString();
            string result = new UriBuilder(finalUri) { Query = query }.Uri.PathAndQuery;

            // Resolving against the base adds a leading slash, which is removed again when the
            // input had none, so "api/items" stays relative.
            if (!uri.StartsWith("/"))
            {
                result = result.TrimStart('/');
            }

            return result;
        }

        /// <summary>
        /// Non-nullable value types give their zero value, such as 0 for int; nullable and
        /// reference types give null.
        /// </summary>
        private static object GetDefaultValue(Type t)
        {
            if (t.IsValueType && Nullable.GetUnderlyingType(t) == null)
            {
                return Activator.CreateInstance(t);
            }

            return null;
        }

        /// <summary>
        /// A type without [HttpRequest] throws on every call, because GetOrAdd caches nothing when
        /// the factory throws.
        /// </summary>
        private static HttpRequestMetadata GetRequestMetadata(Type type)
        {
            var typeInfo = type.GetTypeInfo();

            HttpRequestAttribute httpRequestAttribute = typeInfo.GetCustomAttribute<HttpRequestAttribute>();
            if (httpRequestAttribute == null)
            {
                throw new ArgumentException("The request doesn't have a [HttpRequest] attribute");
            }

            HttpHeaderAttribute[] httpHeaderAttributes = typeInfo.GetCustomAttributes<HttpHeaderAttribute>().ToArray();
            HttpContentHeaderAttribute[] httpContentHeaderAttributes = typeInfo.GetCustomAttributes<HttpContentHeaderAttribute>().ToArray();
            HttpContentTypeAttribute httpContentTypeAttribute = typeInfo.GetCustomAttribute<HttpContentTypeAttribute>();

            return new HttpRequestMetadata(httpRequestAttribute.Method, httpRequestAttribute.ContextName,
                httpRequestAttribute.Path, httpHeaderAttributes, httpContentHeaderAttributes, httpContentTypeAttribute?.MediaType, httpRequestAttribute.HandleRequestPropertiesAs);
        }

        /// <summary>
        /// The cache is shared by all instances. Under contention GetOrAdd may run the factory more
        /// than once for one type, which is harmless because it only reads attributes.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, HttpRequestMetadata> _requestMetadataCache = new ConcurrentDictionary<Type, HttpRequestMetadata>();

        public static HttpRequestMetadata GetOrAddRequestMetadata(Type type)
        {
            return _requestMetadataCache.GetOrAdd(type, GetRequestMetadata);
        }
    }
}
