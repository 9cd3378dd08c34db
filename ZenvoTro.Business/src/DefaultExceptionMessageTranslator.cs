/*
 * Maps exceptions to localized user-facing messages. Known exception types return a fixed resource
 * string, and FileNotFoundException has its file name inserted. An InvalidFieldException carrying
 * details becomes a per-field message built from resource keys. Anything else is logged as a
 * warning and falls back to the caller's default or a generic message, expanded when
 * EnableHonestErrors is set.
 */
using System;
using System.IO;
using System.Text;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Util;
using NString;

namespace ZenvoTro.Business
{
	public class DefaultExceptionMessageTranslator : IExceptionMessageTranslator
	{
		private readonly ISettingsProvider _settingsProvider;
		private ILogger _logger;

		public DefaultExceptionMessageTranslator(ISettingsProvider settingsProvider, ILoggerFactory loggerFactory)
		{
			_logger = loggerFactory.CreateLogger<DefaultExceptionMessageTranslator>();
			_settingsProvider = settingsProvider;
		}

		/// <inheritdoc />
		public string GetExceptionMessage(Exception exception, string defaultMessage = null)
		{
			if (exception == null)
			{
				// A null exception yields null, not the generic message.
				return null;
			}

			// Type patterns are tried in order and the first match wins. A listed type must
			// therefore come before any listed base type of its own. An exception derived from a
			// listed type gets that type's message.
			switch (exception)
			{
				case InternalServerErrorException _:
					return Localization.Strings.ExceptionMessage_InternalServerError;
				case IncorrectNamePolicyException _:
					return Localization.Strings.ExceptionMessage_IncorrectNamePolicy;    
				case InvalidCredentialsException _:
					return Localization.Strings.ExceptionMessage_InvalidCredential;
				case ProxyAuthenticationRequiredException _:
					return Localization.Strings.ExceptionMessage_InvalidProxyCredentials;
				case ServiceUnavailableException _:
					return Localization.Strings.ExceptionMessage_UnavailableException;
				case NetworkException _:
					return Localization.Strings.ExceptionMessage_NetworkException;
				// TaskCanceledException derives from OperationCanceledException, so it also gets
				// the cancelled-by-user text.
				case OperationCanceledException _:
					return Localization.Strings.ExceptionMessage_CancelledByUser;
				case StorageQuotaExceededException _:
					return Localization.Strings.ExceptionMessage_StorageQuotaExceeded;
				case EntityNameAlreadyInUseException _:
					return Localization.Strings.ExceptionMessage_EntityNameAlreadyInUse;
				case PermissionDeniedException _:
					return Localization.Strings.ExceptionMessage_PermissionDenied;
				case TimeoutException _:
					return Localization.Strings.ExceptionMessage_Timeout;
				case ForbiddenFileTypeException _:
					return Localization.Strings.ExceptionMessage_ForbiddenFileType;
				case InfectedFileException _:
					return Localization.Strings.ExceptionMessage_InfectedFile;
				case InvalidItemStateException _:
					return Localization.Strings.ExceptionMessage_InvalidItemState;
				case ItemLockedException _:
					return Localization.Strings.ExceptionMessage_ItemLocked;
				case FileTooBigException _:
					return Localization.Strings.ExceptionMessage_FileTooBig;
				case ItemNotFoundException _:
					return Localization.Strings.ExceptionMessage_ItemNotFound;
				case UnauthorizedAccessException _:
					return Localization.Strings.ExceptionMessage_UnauthorizedAccess;
				case ContactNotFoundException _:
					return Localization.Strings.ExceptionMessage_ContactNotFound;
				case FileInUseException _:
					return Localization.Strings.ExceptionMessage_FileInUse;
				case FileNotFoundException fnfe:
					// The message template receives the exception's FileName under the key
					// FileName.
					return StringTemplate.Format(Localization.Strings.ExceptionMessage_FileNotFound, new { fnfe.FileName });
				case SignatureVerificationException _:
					return Localization.Strings.ExceptionMessage_SignatureVerificationException;
				case PublicKeyPinningException _:
					return Localization.Strings.ExceptionMessage_PublicKeyPinningException;
				case OAuthAuthorizationException _:
					return Localization.Strings.OAuthAuthorizationFailedText;
				case MultipleItemOwnersException _:
					return Localization.Strings.ExceptionMessage_MultipleItemOwners;
				case DownloadNotReadyException _:
					return Localization.Strings.ExceptionMessage_DownloadNotReady;
			}

			// If there is an multi-error InvalidFieldException, do not display the main message
			if (exception is InvalidFieldException ive && ive.Details != null)
			{
				var builder = new StringBuilder();

				foreach (var errorPair in ive.Details)
				{
					// Looks up the field's display name under ExceptionMessage_Field_<key> and
					// uses the raw key when no resource exists. For example, key "name" is shown
					// as "name" unless ExceptionMessage_Field_name is defined.
					var fieldStr = GetString($"ExceptionMessage_Field_{errorPair.Key}") ?? errorPair.Key;
					builder.Append(StringTemplate.Format(Localization.Strings.ExceptionMessage_InvalidFieldFormat, new { Field = fieldStr }));

					foreach (var serverExceptionDetail in errorPair.Value)
					{
						// Each detail enum value is looked up as ExceptionMessage_Details_<value
						// name>. Details with no matching resource add nothing, and each one that
						// is found goes on its own line.
						if (GetString($"ExceptionMessage_Details_{Enum.GetName(typeof(ServerExceptionDetail), serverExceptionDetail)}") is string value)
						{
							builder.AppendLine();
							builder.Append(value);
						}
					}
				}

				return builder.ToString();
			}
			else
			{
				// Reached for every type not matched above, including an InvalidFieldException
				// without details.
				_logger.Warning().WithMessage($"No translated message found for exception '{exception?.GetType()?.Name}' ('{exception?.Message}'). Falling back to default message if provided, or generic error message...").Log();

				// The caller's defaultMessage takes precedence over the generic unknown-exception
				// text.
				var message = defaultMessage ?? Localization.Strings.ExceptionMessage_UnknownException;
				if (_settingsProvider.GetSettings<AdvancedSettings>().EnableHonestErrors)
				{
					message = exception.ConstructHonestDefaultMessage(message);
				}

				return message;
			}
		}

		/// <summary>
		/// Looks up a resource by name for the current UI culture. ResourceManager returns null for
		/// an unknown key, and the callers rely on that to detect missing entries.
		/// </summary>
		private static string GetString(string key)
		{
			return Localization.Strings.ResourceManager.GetString(key);
		}
	}
}
