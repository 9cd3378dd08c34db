/*
 * Installs an update by launching its installer from the command line after checking where the
 * installer came from. PrepareAsync requires a valid embedded signature. Unless
 * UpdateSettings.SkipSignaturePinnedKeyCheck is set, it also requires that the signing
 * certificate's public key fingerprint is pinned. Any failure logs the certificate and throws.
 * ExecuteAsync performs no checks of its own: it builds the program and arguments from the
 * update's metadata and starts them, elevated unless the metadata says otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Security;
using ZenvoTro.Core.Update;
using NString;
using Org.BouncyCastle.X509;

namespace ZenvoTro.Business
{
	public class CommandLineUpdater : IUpdater
	{
		private readonly ISettingsProvider _settingsProvider;
		private readonly ISignatureService _signatureService;
		private readonly IPinnedPublicKeyProvider _pinnedPublicKeyProvider;
		private readonly IAppInfoProvider _appInfoProvider;
		private readonly ILauncher _launcher;
		private readonly IInterop        _interop;
		private readonly ILogger         _logger;

		public CommandLineUpdater(ILoggerFactory loggerFactory, ISettingsProvider settingsProvider,
								  ISignatureService signatureService, IPinnedPublicKeyProvider pinnedPublicKeyProvider, 
								  IAppInfoProvider appInfoProvider, ILauncher launcher, IInterop interop)
		{
			_settingsProvider = settingsProvider;
			_signatureService = signatureService;
			_pinnedPublicKeyProvider = pinnedPublicKeyProvider;
			_appInfoProvider = appInfoProvider;
			_launcher = launcher;
			_interop  = interop;
			_logger = loggerFactory.CreateLogger<CommandLineUpdater>();
		}

		/// <inheritdoc />
		public Task PrepareAsync(string updaterPath, UpdateInfo versionInfo, CancellationToken cancellationToken)
		{
			var updateSettings = _settingsProvider.GetSettings<UpdateSettings>();

			var signatureCheckResult = _signatureService.VerifyEmbeddedSignature(updaterPath);
			if (signatureCheckResult != SignatureVerificationResult.Valid)
			{
				// Logs before throwing so the rejected certificate is recorded; it is loaded from
				// the file because none is in hand yet.
				TryLogCertificateInfo(updaterPath);
				throw new SignatureVerificationException(signatureCheckResult);
			}

			var certificate = _signatureService.CreateFromSignedFile(updaterPath);

			if (!updateSettings.SkipSignaturePinnedKeyCheck)
			{
				string fingerprint;
				try
				{
					fingerprint = _signatureService.ComputeHPKPFingerprint(certificate);
				}
				catch (Exception ex)
				{
					_logger.Error().WithException(ex).WithMessage("An error occured while computing the Subject Public Key Info of the certificate used to sign the update.").Log();
					TryLogCertificateInfo(null, certificate);
					throw new PublicKeyPinningException("An error occured while computing the Subject Public Key Info of the certificate used to sign the update.", ex);
				}

				// A fingerprint the pinned key provider does not accept fails the update even
				// though the signature itself verified.
				if (!_pinnedPublicKeyProvider.ValidatePublicKeyFingerprint(fingerprint))
				{
					_logger.Error().WithMessage("The HPKP fingerprint of the certificate's public key used to sign the update is unknown (" + fingerprint + ")").Log();
					TryLogCertificateInfo(null, certificate);
					throw new PublicKeyPinningException();
				}
			}
			else
			{
				_logger.Info().WithMessage("Update's signature key pinning has been disabled in the configuration file. The origin of the signature will not be validated.").Log();
			}

			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public Task ExecuteAsync(string updaterPath, UpdateInfo versionInfo, CancellationToken cancellationToken)
		{
			var installArguments = GetInstallCommandLine(updaterPath, versionInfo);
			_logger.Info().WithMessage("Installing update {0} {1}", _appInfoProvider.ProductName, versionInfo.Version).Log();

			// NonAdmin defaults to false, so installers go through RunAsAdmin unless the metadata
			// opts out.
			if (installArguments.NonAdmin)
			{
				_launcher.Run(installArguments.Executor, installArguments.Arguments);
			}
			else
			{
				_launcher.RunAsAdmin(installArguments.Executor, installArguments.Arguments);
			}

			return Task.CompletedTask;
		}

		private class InstallationArguments
		{
			public InstallationArguments(string executor, string arguments, bool nonAdmin)
			{
				Executor = executor;
				Arguments = arguments;
				NonAdmin = nonAdmin;
			}
			public string Executor { get; }
			public string Arguments { get; }
			public bool NonAdmin { get; }
		}

		private InstallationArguments GetInstallCommandLine(string installerPath, UpdateInfo updateInfo)
		{
			var metadata = updateInfo.Metadata;

			// The template is read from "updateCommandLine", then "setupCommandLine", and finally
			// defaults to just the quoted installer path.
			metadata.TryGetValue("updateCommandLine", out var commandLineFormat);
			if (commandLineFormat.IsNullOrEmpty())
			{
				metadata.TryGetValue("setupCommandLine", out commandLineFormat);// Old variable name
			}

			if (commandLineFormat.IsNullOrEmpty())
			{
				commandLineFormat = @"""{installerFilename}""";
			}

			var variablesForTemplates = new Dictionary<string, object>
			{
				{"installerFilename", installerPath},
				{"msiExec", @"msiexec.exe"}
			};

			// Only installerFilename and msiExec are supplied; any other placeholder left in the
			// result is handled by the regex below.
			var commandLine = StringTemplate.Format(commandLineFormat, variablesForTemplates, false);

			// Drops an option together with a placeholder that was not filled, whether the
			// placeholder follows a space or '='. For example "{installerFilename}" /log {logFile}
			// becomes "C:\t\setup.exe" plus a trailing space, with /log {logFile} removed.
			var regex = new Regex(@"(-|--|/)?\S+(\s+|=)""?{(\w+)}""?");
			string argumentsString = regex.Replace(commandLine, string.Empty);// Remove parameters which value is empty

			var arguments = _interop.CommandLineToArgs(argumentsString);
			// The first parsed token is the program to start; all other tokens are passed as its
			// arguments.
			string executor = arguments[0]; // may be relative and context dependent
			// Rejoins the remaining tokens with spaces and re-quotes those containing whitespace.
			// For example, [msiexec.exe, /i, C:\My Files\a.msi] gives arguments /i "C:\My
			// Files\a.msi".
			string commandLineArguments =string.Join(" ", arguments.Skip(1).Select(a => a.Any(char.IsWhiteSpace) ? "\"" + a + "\"" : a));

			metadata.TryGetValue("nonAdmin", out string nonAdminValue);
			// A missing or unparsable value leaves nonAdmin false.
			if (!bool.TryParse(nonAdminValue, out bool nonAdmin))
			{
				nonAdmin = false;
			}

			return new InstallationArguments(executor, commandLineArguments, nonAdmin);
		}
		/// <summary>
		/// Logs the signing certificate on a best-effort basis, using the given instance or loading
		/// it from the file. Any exception is swallowed so it cannot replace the verification error
		/// the caller is about to throw.
		/// </summary>
		void TryLogCertificateInfo(string signedFilePath, X509Certificate certificate = null)
		{
			try
			{
				if (certificate == null)
				{
					certificate = _signatureService.CreateFromSignedFile(signedFilePath);
				}
				_logger.Info().WithMessage($@"Update certificate info: {certificate}").Log();
			}
			catch {}
		}
	}
}
