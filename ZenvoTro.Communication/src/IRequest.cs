namespace ZenvoTro.Communication
{
    /// <summary>
    /// A request described by its <see cref="HttpRequestAttribute"/> and sent without a typed response.
    /// </summary>
    public interface IRequest
    {
    }

    /// <summary>
    /// A request whose response body is read as <typeparamref name="TResponse"/>.
    /// </summary>
    public interface IRequest<TResponse> : IRequest
    {
    }
}
