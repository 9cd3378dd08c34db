using ZenvoTro.Core.Communication;
using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Provides a interface for detecting network related settings changes.
    /// </summary>
    public interface INetworkAppSettingsChangeNotifier : IAsyncChangeNotifier
    {
    }
}
