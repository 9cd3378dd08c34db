using System;
using System.Net.Http;
using System.Threading.Tasks;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Business
{
    public interface INetworkAppSettingsChangeNotifier
    {
        event EventHandler<AsyncEventArgs> Changed;
        Task RaiseChangedAsync(object sender);
    }
}
