/*
 * Returns the proxies to use for a destination URL, taken from an auto-config script at the given
 * URI.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Communication
{
    public interface IAutoConfigProxyProvider
    {
        IList<string> GetProxyForUrlFromAutoConfigScript(string destinationUrl, string scriptUri);
    }
}
