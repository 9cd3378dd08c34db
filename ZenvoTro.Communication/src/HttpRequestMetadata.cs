/*
 * Immutable description of one request: method, context name, path, headers, content headers,
 * content type and property-handling mode. The constructor converts the method name into an
 * HttpMethod through a fixed table, so an unknown name fails when the metadata is built rather
 * than when the request is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;

namespace ZenvoTro.Communication
{
    public class HttpRequestMetadata
    {
        public HttpRequestMetadata(string method, string contextName, string path, IReadOnlyList<HttpHeaderAttribute> headers, IReadOnlyCollection<HttpContentHeaderAttribute> contentHeaders, string contentType, HandleRequestPropertiesAs handleRequestPropertiesAs)
        {
            // Parsing here means an unknown name such as "FETCH" throws ArgumentException in the
            // constructor, before any field is assigned.
            Method = ParseHttpMethod(method);
            ContextName = contextName;
            Path = path;
            Headers = headers;
            ContentHeaders = contentHeaders;
            ContentType = contentType;
            HandleRequestPropertiesAs = handleRequestPropertiesAs;
        }

        public HttpMethod Method { get; }

        public string ContextName { get; }

        public string Path { get; }

        public HandleRequestPropertiesAs HandleRequestPropertiesAs { get; }

        public IReadOnlyList<HttpHeaderAttribute> Headers { get; }

        public IReadOnlyCollection<HttpContentHeaderAttribute> ContentHeaders { get; }

        public string ContentType { get; }

        /// <summary>
        /// The dictionary uses the default case-sensitive comparer, so "GET" resolves but "get" or
        /// "Get" throws.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, HttpMethod> _httpMethods
            = new ReadOnlyDictionary<string, HttpMethod>(new Dictionary<string, HttpMethod>
            {
                { "GET", HttpMethod.Get },
                { "POST", HttpMethod.Post },
                { "PUT", HttpMethod.Put },
                { "DELETE", HttpMethod.Delete },
                { "HEAD", HttpMethod.Head },
                { "OPTIONS", HttpMethod.Options },
                { "TRACE", HttpMethod.Trace },
                { "PATCH", new HttpMethod("PATCH") }
            });

        private static HttpMethod ParseHttpMethod(string methodName)
        {
            // A null name makes the dictionary lookup throw ArgumentNullException instead of
            // reaching the ArgumentException below.
            if (_httpMethods.TryGetValue(methodName, out var method))
            {
                return method;
            }
            throw new ArgumentException("Invalid method name");
        }
    }
}
