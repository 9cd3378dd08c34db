using System;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// Builds the HTTP message of a request class from its attributes and properties.
    /// </summary>
    public interface IRequestHelper
    {
        /// <summary>
        /// requestMessageFactory makes the message from the method and a string the helper builds;
        /// the formatter writes JSON bodies.
        /// </summary>
        HttpRequestMessage CreateHttpRequest(IRequest request, JsonMediaTypeFormatter jsonMediaTypeFormatter, Func<HttpMethod, string, HttpRequestMessage> requestMessageFactory);
    }
}
