using ZenvoTro.Business;

namespace SelbeVia.Business
{
    /// <summary>
    /// Describes SelbeVia from the attributes of the entry assembly.
    /// </summary>
    public class AppInfoProvider : AppInfoProviderBase
    {
        public AppInfoProvider()
        {
            // Only the display name is set here; the rest comes from the base class.
            DisplayName = "SelbeVia";
        }
    }
}
