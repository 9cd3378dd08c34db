using System;
using ZenvoTro.Core.Configuration;
using ZenvoTro.Core.Security;

namespace SelbeVia.Business
{
    /// <summary>
    /// Pins the key updates must be signed with to the key the running application is signed with.
    /// </summary>
    public class PinnedPublicKeyProvider : IPinnedPublicKeyProvider
    {
        private readonly ISignatureService _signatureService;
        private readonly IAppInfoProvider _appInfoProvider;

        public PinnedPublicKeyProvider(ISignatureService signatureService, IAppInfoProvider appInfoProvider)
        {
            _signatureService = signatureService;
            _appInfoProvider = appInfoProvider;
        }

        /// <inheritdoc />
        public bool ValidatePublicKeyFingerprint(string fingerprint)
        {
            // Any failure reading the executable's signature, including an unsigned executable,
            // returns false, so no fingerprint matches.
            try
            {
                var applicationCertificate = _signatureService.CreateFromSignedFile(_appInfoProvider.GetExecutablePath());
                // The fingerprints are compared as exact, case-sensitive strings.
                return _signatureService.ComputeHPKPFingerprint(applicationCertificate) == fingerprint;
            }
            catch (Exception)
            {
                // An application that is not signed pins no key.
                return false;
            }
        }
    }
}
