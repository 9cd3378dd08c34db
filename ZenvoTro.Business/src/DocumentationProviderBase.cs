/*
 * Opens the product documentation in the current UI language. It uses the link a derived class
 * supplies for the two-letter language code, such as "fr" for fr-FR, and falls back to the "en"
 * link with a warning.
 */
using ZenvoTro.Core;
using System.Collections.Generic;
using System.Globalization;
using ZenvoTro.Core.Logging;

namespace ZenvoTro.Business
{
	public abstract class DocumentationProviderBase : IDocumentationProvider
	{
		/// <summary>
		/// Keys are two-letter ISO language codes such as "en".
		/// </summary>
		protected abstract IDictionary<string, string> DocumentationLink { get; }

		private readonly ILauncher _launcher;
		private readonly ILogger _logger;

		public DocumentationProviderBase(ILauncher launcher, ILoggerFactory factory)
		{
			_launcher = launcher;
			_logger = factory.CreateLogger<DocumentationProviderBase>();
		}

		public void OpenDocumentationWebsite()
		{
			string url = string.Empty;
			if (!DocumentationLink.TryGetValue(
				CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out url))
			{
				_logger.Warning().WithMessage(
					"There is no documentation available for this language").Log();
				DocumentationLink.TryGetValue("en", out url);
			}
			_launcher.Run(url);
		}
	}
}
