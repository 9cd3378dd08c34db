/*
 * Supplies the flag-to-name table the base converter uses to turn a ConfigurationSections value
 * into section names. For example, a value with Share and Trash set yields "share" and "trash"
 * joined by a comma.
 */
using System.Collections.Generic;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Communication
{
    public class ConfigurationSectionsStringTemplateConverter : EnumFlagsStringTemplateConverterBase<ConfigurationSections>
    {
        /// <summary>
        /// Flags absent from this table never appear in the output, whatever the value.
        /// </summary>
        private static readonly IReadOnlyDictionary<ConfigurationSections, string> _valueNameMap = new Dictionary<ConfigurationSections, string>
        {
            [ConfigurationSections.Share] = "share",
            [ConfigurationSections.Versioning] = "versioning",
            [ConfigurationSections.ShareMailClient] = "shareMailClient",
            [ConfigurationSections.HasWatermark] = "hasWatermark",
            [ConfigurationSections.Trash] = "trash",
        };

        protected override IReadOnlyDictionary<ConfigurationSections, string> ValueNameMap => _valueNameMap;
    }
}
