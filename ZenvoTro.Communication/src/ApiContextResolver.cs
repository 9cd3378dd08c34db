/*
 * Maps context names to base URIs in a thread-safe dictionary. SetApiContext stores a URI
 * normalized to end with a slash, and ResolveApiContext looks it up, so a context must be set
 * before it can be resolved.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NString;

namespace ZenvoTro.Communication
{
    public class ApiContextResolver : IApiContextResolver
    {
        private readonly ConcurrentDictionary<string, string> _contextsCache = new ConcurrentDictionary<string, string>();

        public void SetApiContext(string contextName, string contextUri)
        {
            if (contextUri == null) throw new ArgumentNullException(nameof(contextUri));
            string formatted = contextUri.EndsWith("/") || contextUri.IsNullOrWhiteSpace() ? contextUri : contextUri + "/";
            _contextsCache[contextName] = formatted;
        }

        public string ResolveApiContext(string contextName)
        {
            // A blank name resolves to an empty string instead of throwing.
            if (contextName.IsNullOrWhiteSpace())
                return "";

            string contextUri;
            if (!_contextsCache.TryGetValue(contextName, out contextUri))
                throw new KeyNotFoundException($"Could not resolve API context \"{contextName}\". The key does not exist in the cache. Did you forget to initialize the context?");

            return contextUri;
        }
    }
}
