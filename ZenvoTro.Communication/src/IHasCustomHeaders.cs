using System.Net.Http;

namespace ZenvoTro.Communication
{
    /// <summary>
    /// A request that adds headers of its own to the message built from it.
    /// </summary>
    public interface IHasCustomHeaders
    {
        /// <summary>
        /// Receives the built message, so headers can depend on runtime values rather than
        /// attribute templates.
        /// </summary>
        void AddCustomHeaders(HttpRequestMessage requestMessage);
    }

    /// <summary>
    /// A request that adds headers of its own to the body built from it.
    /// </summary>
    public interface IHasCustomContentHeaders
    {
        void AddCustomContentHeaders(HttpContent content);
    }
}
