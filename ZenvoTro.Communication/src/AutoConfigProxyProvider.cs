/*
 * Asks the interop layer to evaluate a proxy auto-config script for a destination URL. The
 * semicolon-separated result becomes a list of proxy addresses, each with an explicit scheme. An
 * empty or null result gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using ZenvoTro.Core;
using ZenvoTro.Core.Communication;
using NString;

namespace ZenvoTro.Communication
{
    public class AutoConfigProxyProvider : IAutoConfigProxyProvider
    {
        private readonly IInterop _interop;

        public AutoConfigProxyProvider(IInterop interop)
        {
            _interop = interop;
        }

        public IList<string> GetProxyForUrlFromAutoConfigScript(string destinationUrl, string scriptUri)
        {
            var autoConfigResult = _interop.GetProxyForUrlFromPac(destinationUrl, scriptUri);
            if (!autoConfigResult.IsNullOrEmpty())
            {
                return autoConfigResult.Trim().Split(';').Select(c => EnsurePrefix(c.Trim())).ToList();
            }

            return new List<string>();
        }

        private static string EnsurePrefix(string address)
        {
            if (address.StartsWith("http://") || address.StartsWith("https://"))
                return address;
            return (address.StartsWith("//") ? "http:" : "http://") + address;
        }
    }
}
