/*
 * Maps SearchProperties flags to "name" and "content" for the base converter. A value with both
 * set becomes the two names joined by a comma, and unmapped flags are dropped.
 */
using System.Collections.Generic;
using ZenvoTro.Core.Business;

namespace ZenvoTro.Communication
{
    public class SearchPropertiesStringTemplateConverter : EnumFlagsStringTemplateConverterBase<SearchProperties>
    {
        private static readonly IReadOnlyDictionary<SearchProperties, string> _valueNameMap = new Dictionary<SearchProperties, string>
        {
            [SearchProperties.Name] = "name",
            [SearchProperties.Content] = "content",
        };

        protected override IReadOnlyDictionary<SearchProperties, string> ValueNameMap => _valueNameMap;
    }
}
