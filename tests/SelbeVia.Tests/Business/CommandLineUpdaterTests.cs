/*
 * Tests CommandLineUpdater with fakes for every outside effect. The launcher records what it is
 * asked to start, the interop proxy splits command lines with a regular expression, and the
 * signature and pinned-key fakes return what each test sets. CreateUpdaterAsync wires these into a
 * real updater, with settings loaded first. The ExecuteAsync tests check how the updateCommandLine
 * metadata becomes one launch, and the PrepareAsync test checks which exception the signature and
 * key checks raise. xUnit builds a new instance per test, so the fields start empty each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.X509;
using SelbeVia.Tests.Core;
using Xunit;
using ZenvoTro.Business;
using ZenvoTro.Configuration;
using ZenvoTro.Core;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Logging.Log4Net;
using ZenvoTro.Core.Security;
using ZenvoTro.FileSystem;

namespace SelbeVia.Tests.Business
{
    public class CommandLineUpdaterTests
    {
        /// <summary>
        /// Each launch is recorded as (launcher method name, file name, arguments), the tuple the
        /// assertions compare against.
        /// </summary>
        private readonly TestLauncher _launcher = new TestLauncher();
        private readonly TestSignatureService _signatureService = new TestSignatureService();
        private readonly TestPinnedPublicKeyProvider _pinnedKeys = new TestPinnedPublicKeyProvider();

        /// <summary>
        /// A nonAdmin value of "true" expects a plain Run, and a missing value (null) expects
        /// RunAsAdmin. The first token of the command line becomes the file name and the rest the
        /// arguments. The assertion expects the /LOG argument with its {logFile} placeholder to be
        /// absent from what is launched.
        /// </summary>
        [Theory]
        [InlineData("true", nameof(ILauncher.Run))]
        [InlineData(null, nameof(ILauncher.RunAsAdmin))]
        public async Task RunsInstallerWithTheCommandLineOfTheUpdateMetadata(string nonAdmin, string expectedLaunch)
        {
            var updater = await CreateUpdaterAsync();
            var update = new UpdateInfo
            {
                Version = new Version(2, 81),
                Metadata = new Dictionary<string, string> { ["updateCommandLine"] = "\"{installerFilename}\" /VERYSILENT /LOG=\"{logFile}\" /NORESTART", ["nonAdmin"] = nonAdmin },
            };

            await updater.ExecuteAsync("/tmp/updates/setup-2.81.exe", update, CancellationToken.None);

            Assert.Equal((expectedLaunch, "/tmp/updates/setup-2.81.exe", "/VERYSILENT /NORESTART"), Assert.Single(_launcher.Launches));
        }

        /// <summary>
        /// With no nonAdmin entry the installer runs as admin, and {msiExec} is expected to become
        /// "msiexec.exe". CommandLineInterop splits out the installer path whole because of its
        /// quotes, and the arguments must quote it again since it holds a space.
        /// </summary>
        [Fact]
        public async Task QuotesTheInstallerPathThatHoldsASpace()
        {
            var updater = await CreateUpdaterAsync();
            var update = new UpdateInfo
            {
                Version = new Version(2, 81),
                Metadata = new Dictionary<string, string> { ["updateCommandLine"] = "\"{msiExec}\" /i \"{installerFilename}\" /qn" },
            };

            await updater.ExecuteAsync("/tmp/my updates/setup-2.81.msi", update, CancellationToken.None);

            Assert.Equal((nameof(ILauncher.RunAsAdmin), "msiexec.exe", "/i \"/tmp/my updates/setup-2.81.msi\" /qn"), Assert.Single(_launcher.Launches));
        }

        /// <summary>
        /// Each row pairs a signature result and a pinning answer with the exception PrepareAsync
        /// should throw. No signature fails the signature check, and a valid signature with an
        /// unpinned key fails pinning. A valid, pinned one throws nothing, so exception?.GetType()
        /// is null and matches the null row.
        /// </summary>
        [Theory]
        [InlineData(SignatureVerificationResult.NoSignature, true, typeof(SignatureVerificationException))]
        [InlineData(SignatureVerificationResult.Valid, false, typeof(PublicKeyPinningException))]
        [InlineData(SignatureVerificationResult.Valid, true, null)]
        public async Task RefusesInstallerWhoseSignatureOrPinnedKeyCheckFails(SignatureVerificationResult signature, bool pinned, Type expected)
        {
            _signatureService.Result = signature;
            _pinnedKeys.Pinned = pinned;
            var updater = await CreateUpdaterAsync();

            var exception = await Record.ExceptionAsync(() => updater.PrepareAsync("/tmp/updates/setup-2.81.exe", new UpdateInfo(), CancellationToken.None));

            Assert.Equal(expected, exception?.GetType());
        }

        private async Task<CommandLineUpdater> CreateUpdaterAsync()
        {
            var appInfo = new TestAppInfoProvider();
            // The settings provider gets no data protection service (null) and is loaded before
            // the updater reads it.
            var settings = new SettingsProvider(new FileSystemProvider(), appInfo, null);
            await settings.LoadAsync();
            // DispatchProxy.Create builds an IInterop whose every call goes to
            // CommandLineInterop.Invoke.
            var interop = DispatchProxy.Create<IInterop, CommandLineInterop>();
            return new CommandLineUpdater(new Log4NetLoggerFactory(appInfo), settings, _signatureService, _pinnedKeys, appInfo, _launcher, interop);
        }

        /// <summary>
        /// Stands in for the process launcher: records what it is asked to start, and starts nothing.
        /// </summary>
        private class TestLauncher : ILauncher
        {
            public List<(string, string, string)> Launches { get; } = new List<(string, string, string)>();

            public IProcess Run(string fileName, string arguments = null, bool useShellExecute = true)
            {
                Launches.Add((nameof(Run), fileName, arguments));
                // No process is started, so null stands in for the returned process.
                return null;
            }

            public IProcess RunAsAdmin(string fileName, string arguments = null, bool useShellExecute = true)
            {
                Launches.Add((nameof(RunAsAdmin), fileName, arguments));
                return null;
            }

            public FindAssociatedExecutableResult FindAssociatedExecutable(string documentPath) => throw new NotSupportedException();
        }

        /// <summary>
        /// Stands in for Windows interop: splits a command line into arguments as CommandLineToArgvW does for plain quoting.
        /// </summary>
        public class CommandLineInterop : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name != nameof(IInterop.CommandLineToArgs))
                {
                    throw new NotSupportedException();
                }

                // Each match is either a double-quoted run, whose text without quotes comes from
                // group 1, or a run of non-whitespace taken whole. For example, "\"/tmp/my
                // updates/x.msi\" /qn" gives "/tmp/my updates/x.msi" and "/qn".
                return Regex.Matches((string)args[0], "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            }
        }

        /// <summary>
        /// Stands in for the Authenticode check of Windows.
        /// </summary>
        private class TestSignatureService : ISignatureService
        {
            public SignatureVerificationResult Result { get; set; }

            public SignatureVerificationResult VerifyEmbeddedSignature(string filePath) => Result;

            /// <summary>
            /// Returns the same fingerprint for any certificate, including the null that
            /// CreateFromSignedFile returns, so only the Pinned flag decides the pinning check.
            /// </summary>
            public string ComputeHPKPFingerprint(X509Certificate certificate) => "signer-key-fingerprint";

            public X509Certificate CreateFromSignedFile(string filePath) => null;
        }

        private class TestPinnedPublicKeyProvider : IPinnedPublicKeyProvider
        {
            public bool Pinned { get; set; }

            /// <summary>
            /// Accepts only the fixed fingerprint of TestSignatureService, and only when Pinned is
            /// set.
            /// </summary>
            public bool ValidatePublicKeyFingerprint(string fingerprint) => Pinned && fingerprint == "signer-key-fingerprint";
        }
    }
}
