using System;
using System.Threading.Tasks;
using SelbeVia.Core.Models;
using SelbeVia.Core.Settings;
using ZenvoTro.Business.Jwt;
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Business.Services
{
    /// <summary>
    /// Reads the signature code the user types: a JWT signed by the signing server with one of the trusted keys,
    /// naming the application code and, optionally, the folder of documents to sign.
    /// </summary>
    public class SignatureCodeDecoder
    {
        private readonly IJwtValidator _jwtValidator;
        private readonly IJwtSigningKeyProvider _jwtSigningKeyProvider;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IDocumentsSigningProvider _documentsSigningProvider;

        public SignatureCodeDecoder(IJwtValidator jwtValidator, IJwtSigningKeyProvider jwtSigningKeyProvider, ISettingsProvider settingsProvider, IDocumentsSigningProvider documentsSigningProvider)
        {
            _jwtValidator = jwtValidator;
            _jwtSigningKeyProvider = jwtSigningKeyProvider;
            _settingsProvider = settingsProvider;
            _documentsSigningProvider = documentsSigningProvider;
        }

        /// <summary>
        /// Checks the code, stores its application code in the settings and its folder id in the documents provider.
        /// </summary>
        /// <exception cref="InvalidSignatureCodeException">The code is not valid.</exception>
        public async Task ConfigureWithSignatureCodeAsync(string signatureCode)
        {
            SignatureCode code;
            try
            {
                // Trim drops spaces or line breaks around a pasted code. A null code throws inside
                // this try, so it also becomes InvalidSignatureCodeException, as does any
                // validator failure.
                code = _jwtValidator.GetValidatedTokenData<SignatureCode>(signatureCode.Trim(), _jwtSigningKeyProvider.GetValidJwtKeys());
            }
            catch (Exception ex)
            {
                throw new InvalidSignatureCodeException(ex);
            }
            // A correctly signed token without an application code is still rejected, before any
            // setting changes.
            if (string.IsNullOrEmpty(code.ApplicationCode))
            {
                throw new InvalidSignatureCodeException(null);
            }

            _settingsProvider.GetSettings<SignSettings>().ApplicationCode = code.ApplicationCode;
            // FolderId may be null; it is stored as is and replaces any earlier folder id.
            _documentsSigningProvider.FolderId = code.FolderId;
            // Saved only after both values are set; a rejected code throws before anything is
            // written.
            await _settingsProvider.SaveAsync();
        }

        private class SignatureCode
        {
            public string ApplicationCode { get; set; }
            public string FolderId { get; set; }
        }
    }
}
