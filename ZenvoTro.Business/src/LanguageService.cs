using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Business
{
    /// <summary>
    /// Gives the languages of the application and the chosen one, kept in <see cref="GeneralSettings.Language"/>
    /// (a culture name such as "fr", or a language name such as "french", as the installer writes it).
    /// </summary>
    public class LanguageService : ILanguageService
    {
        private readonly ISettingsProvider _settingsProvider;

        public LanguageService(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        /// <inheritdoc />
        /// <remarks>The first one is the default language.</remarks>
        public IList<CultureInfo> AvailableLanguages { get; } = new[] { "en", "fr", "es", "de", "nl" }.Select(CultureInfo.GetCultureInfo).ToList();

        /// <inheritdoc />
        public CultureInfo CurrentLanguage
        {
            // A configured language wins over the system UI culture; either one is then narrowed
            // to an available language.
            get => GetClosestMatchingCulture(GetConfiguredLanguage() ?? CultureInfo.CurrentUICulture);
            set
            {
                // The culture name is stored, so GetConfiguredLanguage reads it back through
                // GetCultureInfo.
                _settingsProvider.GetSettings<GeneralSettings>().Language = value.Name;
                // Setting the thread default as well makes threads started later use the new
                // language too.
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = value;
            }
        }

        /// <inheritdoc />
        public CultureInfo GetClosestMatchingCulture(CultureInfo culture)
        {
            // Walks up the parents, e.g. "fr-CA" then "fr", and stops at the invariant culture,
            // whose name is empty. With no match, the first language is used.
            for (var candidate = culture; !string.IsNullOrEmpty(candidate.Name); candidate = candidate.Parent)
            {
                if (AvailableLanguages.Contains(candidate))
                {
                    return candidate;
                }
            }

            return AvailableLanguages[0];
        }

        private CultureInfo GetConfiguredLanguage()
        {
            var language = _settingsProvider.GetSettings<GeneralSettings>().Language;
            if (string.IsNullOrWhiteSpace(language))
            {
                return null;
            }

            try
            {
                // The English name is tried first so "french" matches. Otherwise the value is read
                // as a culture name, and an unknown one gives null, meaning the system culture.
                return AvailableLanguages.FirstOrDefault(c => string.Equals(c.EnglishName, language, StringComparison.OrdinalIgnoreCase))
                    ?? CultureInfo.GetCultureInfo(language);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
