/*
 * Mail-client sharing options whose defaults are set in the constructor.
 */
using System.Collections.Generic;

namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareMailClientConfigurationOptions
    {
        public IReadOnlyList<string> IgnoredDomains { get; set; }
        public DomainFilterType IgnoredDomainsFilter { get; set; }
        public long MinFileSizeDefault { get; set; }
        public OptionVisibility MinFileSizeDisplay { get; set; }
        public bool ForceOwnerNotifications { get; set; }

        public ShareMailClientConfigurationOptions()
        {
            // Starts as an empty list rather than null.
            IgnoredDomains = new List<string>();
            // Exclude is the initial filter mode for the ignored domain list.
            IgnoredDomainsFilter = DomainFilterType.Exclude;
            // 1048576 is 1024 × 1024, the value the existing note calls 1 Mo.
            MinFileSizeDefault = 1048576; // 1 Mo
            MinFileSizeDisplay = OptionVisibility.Visible;
            ForceOwnerNotifications = false;
        }
    }
}
