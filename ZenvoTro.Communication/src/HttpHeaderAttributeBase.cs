/*
 * Attribute types that attach fixed HTTP header name/value pairs and media types to classes.
 */
using System;
using System.Net.Http;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Holds one header name and value, both set through the protected constructor by derived
    /// attributes.
    /// </summary>
    public abstract class HttpHeaderAttributeBase : Attribute
    {
        protected HttpHeaderAttributeBase(string name, string value)
        {
            _name = name;
            _value = value;
        }

        private readonly string _name;
        public string Name => _name;

        private readonly string _value;
        public string Value => _value;
    }

    /// <summary>
    /// Can be applied several times to one class, and subclasses do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class HttpContentTypeAttribute : Attribute
    {
        public HttpContentTypeAttribute(string mediaType)
        {
            _mediaType = mediaType;
        }

        private readonly string _mediaType;
        public string MediaType => _mediaType;
    }
}
