/*
 * Language contract: available cultures, a settable current one, and lookup of the closest
 * matching culture.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ZenvoTro.Core.Business
{
    public interface ILanguageService
    {
        IList<CultureInfo> AvailableLanguages { get; }
        CultureInfo CurrentLanguage { get; set; }
        CultureInfo GetClosestMatchingCulture(CultureInfo culture);
    }
}
