/*
 * Empty abstract DelegatingHandler that derived types extend to handle HTTP requests.
 */
using System.Net.Http;
using ZenvoTro.Util;

namespace ZenvoTro.Core.Communication
{
    public abstract class TestHttpHandler : DelegatingHandler
    {
    }
}
