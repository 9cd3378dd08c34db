using ZenvoTro.Core.Util;

namespace ZenvoTro.Core.Business
{
    /// <summary>
    ///   Notifies network related settings changes.
    /// </summary>
    public class NetworkAppSettingsChangeNotifier : AsyncWeakChangeNotifier, INetworkAppSettingsChangeNotifier
    {
    }
}
