/*
 * Attribute that tags a class with one HTTP method, context name, path and property-handling mode.
 */
using System;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Defines a route and an HTTP method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class HttpRequestAttribute : Attribute
    {
        /// <summary>
        /// The method stays a plain string here; HttpRequestMetadata accepts only the upper-case
        /// names in its table and throws for anything else.
        /// </summary>
        public HttpRequestAttribute(string method, string contextName, string path, HandleRequestPropertiesAs handleRequestPropertiesAs = HandleRequestPropertiesAs.None)
        {
            Method = method;
            ContextName = contextName;
            Path = path;
            // Defaults to None when the mode is not given.
            HandleRequestPropertiesAs = handleRequestPropertiesAs;
        }

        public string Method { get; }

        public string ContextName { get; }

        public string Path { get; }

        public HandleRequestPropertiesAs HandleRequestPropertiesAs { get; }
    }
}
