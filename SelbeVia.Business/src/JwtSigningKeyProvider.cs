using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jose;
using ZenvoTro.Business.Jwt;
using ZenvoTro.Core.Configuration;

namespace SelbeVia.Business
{
    /// <summary>
    /// Provides the keys signature codes may be signed with: the ES256 public keys (<c>&lt;key id&gt;.pem</c>)
    /// of the <c>keys</c> folder under the user's application data folder.
    /// </summary>
    public class JwtSigningKeyProvider : JwtSigningKeyProviderBase
    {
        public const string KeysFolderName = "keys";

        private readonly IAppInfoProvider _appInfoProvider;

        public JwtSigningKeyProvider(IAppInfoProvider appInfoProvider)
        {
            _appInfoProvider = appInfoProvider;
        }

        /// <inheritdoc />
        protected override IReadOnlyCollection<JwtSigningKey> InitializeValidKeys()
        {
            // A missing keys folder gives an empty key set rather than an error.
            var keysPath = Path.Combine(_appInfoProvider.GetUserAppDataPath(), KeysFolderName);
            if (!Directory.Exists(keysPath))
            {
                return Array.Empty<JwtSigningKey>();
            }

            // The key id is the file name without its extension, so "k1.pem" gives key id "k1".
            // Only the top folder is searched. ToList reads every file here, once.
            return Directory.GetFiles(keysPath, "*.pem")
                .Select(file => new JwtSigningKey(Path.GetFileNameWithoutExtension(file), JwsAlgorithm.ES256, new JwtKeyWrapper(ParseEcdsaKey(File.ReadAllText(file)))))
                .ToList();
        }
    }
}
