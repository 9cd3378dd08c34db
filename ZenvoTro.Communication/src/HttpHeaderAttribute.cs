using System;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Adds a request header whose value is a template filled from the request's properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class HttpHeaderAttribute : HttpHeaderAttributeBase
    {
        /// <summary>
        /// May be applied several times to one request class; subclasses don't inherit it.
        /// </summary>
        public HttpHeaderAttribute(string name, string value)
            : base(name, value)
        {
        }
    }

    /// <summary>
    /// Adds a content header whose value is a template filled from the request's properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class HttpContentHeaderAttribute : HttpHeaderAttributeBase
    {
        /// <summary>
        /// Same rules as HttpHeaderAttribute, but the header goes on the body rather than the
        /// message.
        /// </summary>
        public HttpContentHeaderAttribute(string name, string value)
            : base(name, value)
        {
        }
    }
}
