using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenvoTro.SetupActions
{
    internal static class Resources
    {
        private static readonly IDictionary<System.Globalization.CultureInfo, IResourceContainer> ResourceContainers =
            typeof(Resources).GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance)
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IResourceContainer).IsAssignableFrom(t))
                .Select(t => (IResourceContainer)Activator.CreateInstance(t))
                .ToDictionary(c => c.Culture, c => c);

        private static readonly IResourceContainer DefaultContainer = ResourceContainers.Values.First(c => c.IsDefaultCulture);

        public static IResourceContainer Current => GetResourceContainer();

        private static IResourceContainer GetResourceContainer()
        {
            for (var culture = System.Globalization.CultureInfo.CurrentUICulture;
                !string.IsNullOrEmpty(culture.Name);
                culture = culture.Parent)
            {
                if (ResourceContainers.TryGetValue(culture, out var resourceContainer))
                {
                    return resourceContainer;
                }
            }
            return DefaultContainer;
        }

        #region Nested types

        private class EnglishResourceContainer : IResourceContainer
        {
            public bool IsDefaultCulture => true;

            public System.Globalization.CultureInfo Culture { get; } = System.Globalization.CultureInfo.GetCultureInfo("en");

            public string ProxyCredentialsPromptCaption => "The proxy server requires an authentication.";

            public string ProxyCredentialsPromptMessage(Uri proxyUri)
            {
                return $"Please provide credentials for '{proxyUri}'.";
            }
        }

        private class FrenchResourceContainer : IResourceContainer
        {
            public bool IsDefaultCulture => false;

            public System.Globalization.CultureInfo Culture { get; } = System.Globalization.CultureInfo.GetCultureInfo("fr");

            public string ProxyCredentialsPromptCaption => "Le serveur proxy requiert une authentification.";

            public string ProxyCredentialsPromptMessage(Uri proxyUri)
            {
                return $"Veuillez fournir les identifiants pour '{proxyUri}'.";
            }
        }

        private class SpanishResourceContainer : IResourceContainer
        {
            public bool IsDefaultCulture => false;

            public System.Globalization.CultureInfo Culture { get; } = System.Globalization.CultureInfo.GetCultureInfo("es");

            public string ProxyCredentialsPromptCaption => "El servidor proxy requiere autenticación.";

            public string ProxyCredentialsPromptMessage(Uri proxyUri)
            {
                return $"Por favor, proporcione credenciales para '{proxyUri}'.";
            }
        }

        private class GermanResourceContainer : IResourceContainer
        {
            public bool IsDefaultCulture => false;

            public System.Globalization.CultureInfo Culture { get; } = System.Globalization.CultureInfo.GetCultureInfo("de");

            public string ProxyCredentialsPromptCaption => "Der Proxy-Server erfordert eine Authentifizierung.";

            public string ProxyCredentialsPromptMessage(Uri proxyUri)
            {
                return $"Geben Sie die Logindaten für '{proxyUri}' ein.";
            }
        }

        private class DutchResourceContainer : IResourceContainer
        {
            public bool IsDefaultCulture => false;

            public System.Globalization.CultureInfo Culture { get; } = System.Globalization.CultureInfo.GetCultureInfo("nl");

            public string ProxyCredentialsPromptCaption => "De proxyserver vereist een authenticatie.";

            public string ProxyCredentialsPromptMessage(Uri proxyUri)
            {
                return $"Geef uw gebruikersnaam en wachtwoord voor '{proxyUri}' in.";
            }
        }

        #endregion

        #region Resources

        public interface IResourceContainer
        {
            bool IsDefaultCulture { get; }

            System.Globalization.CultureInfo Culture { get; }

            string ProxyCredentialsPromptCaption { get; }

            string ProxyCredentialsPromptMessage(Uri proxyUri);
        }

        #endregion
    }
}
