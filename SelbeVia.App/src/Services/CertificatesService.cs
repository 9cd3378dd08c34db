/*
 * Finds, vets and uses X.509 certificates from the certificate stores for signing. Store access
 * goes through the injected ICertificatesStore, and chain validation takes its verification time
 * from the injected time service. GetCompatibleCertificates keeps a certificate only if
 * IsCompatibleCertificate accepts it and its key usage includes non-repudiation, then maps it to
 * CertDetails. SignDigestAsync reloads the chosen certificate by thumbprint from the current
 * user's personal store and signs with its RSA private key.
 */
using SelbeVia.Business.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ZenvoTro.Core.Logging;
using SelbeVia.Business.Certificat;
using System.Threading.Tasks;
using ZenvoTro.Core;
using System.Security.Cryptography;
using SelbeVia.Core.Exceptions;
using SelbeVia.Core.Utils;

namespace SelbeVia.App.Services
{
    public class CertificatesService : ICertificatesService
    {
        private ILogger _logger { get; set; }

        private ITimeService _timeService;
        private ICertificatesStore _certificatesStore;

        public CertificatesService(ILoggerFactory loggerFactory, ITimeService timeService, ICertificatesStore certificatesStore)
        {
            _logger = loggerFactory.CreateLogger<CertificatesService>();
            _certificatesStore = certificatesStore;
            _timeService = timeService;
        }

        public X509Certificate2 LoadUserCertificateFromStore(string userCertificateThumbprint)
        {
            _logger.Info($"Trying to load the user certificate with thumbprint '" + userCertificateThumbprint + "' from store...").Log();

            X509Certificate2 userCert;
            try
            {
                // FirstOrDefault enumerates the store inside the try, so failures opening or
                // reading it surface here and are wrapped in LoadCertificateStoreException. The
                // thumbprint must match exactly, including letter case.
                userCert = _certificatesStore.GetCertificates(StoreName.My, StoreLocation.CurrentUser).FirstOrDefault(c => c.Thumbprint == userCertificateThumbprint);
            }
            catch (Exception ex)
            {
                _logger.Info($"Error loading certificates from store.").Log();
                throw new LoadCertificateStoreException(ex);
            }

            if (userCert == null)
            {
                _logger.Error("Certificate not in store.").Log();
                throw new CertificateNotInStoreException("Certificate not in store", null);
            }

            _logger.Info("Certificate loaded from store successfully.").Log();

            return userCert;
        }

        public async Task<string> SignDigestAsync(string digestToSign, string userCertificateThumbprint, CancellationToken cancellationToken)
        {
            // The work runs on a task-pool thread. The token is passed only to StartNew, so
            // cancelling can stop the task from starting but does not interrupt a signature
            // already under way.
            return await Task.Factory.StartNew(() =>
            {
                _logger.Info($"Trying to sign with the user certificate with thumbprint '" + userCertificateThumbprint + "' from store...").Log();

                try
                {
                    using (var key = LoadUserCertificateFromStore(userCertificateThumbprint).GetRSAPrivateKey())
                    {
                        // A certificate without an RSA private key, such as an ECDSA certificate,
                        // ends here with ArgumentNullException, which the catch logs and rethrows.
                        if (key == null)
                            throw new ArgumentNullException();

                        // The input is Base64 text. SignData hashes these decoded bytes with
                        // SHA-256 itself and signs that hash with PKCS#1 v1.5 padding, so the
                        // result is the Base64 of the raw RSA signature.
                        var toSign = Convert.FromBase64String(digestToSign);
                        return Convert.ToBase64String(key.SignData(toSign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including a missing certificate or bad Base64, is logged and
                    // rethrown unchanged to the awaiting caller.
                    _logger.Error("SignDigestAsync").WithException(ex).WithMessage("Error SignDigestAsync").Log();
                    throw;
                }
            }, cancellationToken);
        }

        public IEnumerable<CertDetails> GetCompatibleCertificates(StoreName storeName, StoreLocation storeLocation)
        {
            _logger.Info("Get compatible certificates from store: " + storeName + " - location: " + storeLocation).Log();

            // The ToList calls make both filters run eagerly, so each certificate is checked when
            // the method is called. The CertDetails mapping and the reversal of store order happen
            // only when the result is enumerated. DistinguishedName receives the issuer's name,
            // and PublicKey holds the Base64 DER encoding of the whole certificate.
            return _certificatesStore.GetCertificates(storeName, storeLocation)
                .ToList()
                .Where(IsCompatibleCertificate)
                .ToList()
                .Where(UsageHasNonRepudiationCertificate)
                .ToList()
                .Select(cert =>
                    new CertDetails
                    {
                        DistinguishedName = cert.IssuerName.Name,
                        HasPrivateKey = cert.HasPrivateKey,
                        Name = cert.GetCommonName(),
                        Issuer = cert.GetIssuerCommonName(),
                        SerialNumber = cert.SerialNumber,
                        CertificateThumprint = cert.Thumbprint,
                        PublicKey = Convert.ToBase64String(cert.Export(X509ContentType.Cert))
                    }
                ).Reverse();
        }

        /// <summary>
        /// Check if the given certificate is compatible: key of at least 2048 bits, supported signature algorithm and valid chain.
        /// </summary>
        /// <param name="certificate">The certificate given.</param>
        /// <returns>Return true if certificate is compatible.</returns>
        public bool IsCompatibleCertificate(X509Certificate2 certificate)
        {
            try
            {
                // A certificate takes the RSA branch whenever it has no ECDSA public key. That
                // branch also requires the key object to be an RSACryptoServiceProvider, while
                // both branches compare the key size with 2048.
                var eccPublicKey = certificate.GetECDsaPublicKey();
                if (eccPublicKey == null)
                {
                    // Revocation is checked online for every certificate in the chain, with a
                    // 10-second URL retrieval timeout. X509ChainPolicy expects local time, so the
                    // time service's UTC clock is converted.
                    var chainPolicy = new X509ChainPolicy
                    {
                        RevocationFlag = X509RevocationFlag.EntireChain,
                        RevocationMode = X509RevocationMode.Online,
                        UrlRetrievalTimeout = TimeSpan.FromSeconds(10),
                        VerificationTime = _timeService.UtcNow.ToLocalTime()
                    };

                    _logger.Info("***Check is compatible certificate: " + certificate.GetCommonName()).Log();
                    // These log lines evaluate each check themselves. As a result, every
                    // candidate's chain, including its online revocation lookups, is built twice:
                    // once for the log and once for the result.
                    _logger.Info($"\tRSACryptoServiceProvider: {certificate.PublicKey.Key is RSACryptoServiceProvider}").Log();
                    _logger.Info($"\tKeySize >= 2048: {certificate.PublicKey.Key.KeySize >= 2048}").Log();
                    _logger.Info($"\tIsAlgorithmCompatible: {IsAlgorithmCompatible(certificate.SignatureAlgorithm.FriendlyName)} - SignatureAlgorithm: {certificate.SignatureAlgorithm.FriendlyName}").Log();
                    _logger.Info($"\tBuildCertificateChain valid: {BuildCertificateChain(certificate, chainPolicy)}").Log();
                    // The conditions short-circuit in order, so a 1024-bit key returns false
                    // before the chain is built again.
                    return
                        certificate.PublicKey.Key is RSACryptoServiceProvider
                        && certificate.PublicKey.Key.KeySize >= 2048
                        && IsAlgorithmCompatible(certificate.SignatureAlgorithm.FriendlyName)
                        && BuildCertificateChain(certificate, chainPolicy);
                }

                var chainPolicy2 = new X509ChainPolicy
                {
                    RevocationFlag = X509RevocationFlag.EntireChain,
                    RevocationMode = X509RevocationMode.Online,
                    UrlRetrievalTimeout = TimeSpan.FromSeconds(10),
                    VerificationTime = _timeService.UtcNow.ToLocalTime()
                };

                _logger.Info("***Check is compatible certificate: " + certificate.GetCommonName()).Log();
                _logger.Info($"\tKeySize >= 2048: {eccPublicKey.KeySize >= 2048}").Log();
                _logger.Info($"\tIsAlgorithmCompatible: {IsAlgorithmCompatible(certificate.SignatureAlgorithm.FriendlyName)} - SignatureAlgorithm: {certificate.SignatureAlgorithm.FriendlyName}").Log();
                _logger.Info($"\tBuildCertificateChain valid: {BuildCertificateChain(certificate, chainPolicy2)}").Log();

                return
                    eccPublicKey.KeySize >= 2048
                    && IsAlgorithmCompatible(certificate.SignatureAlgorithm.FriendlyName)
                    && BuildCertificateChain(certificate, chainPolicy2);
            }
            catch
            {
                // Any exception while reading the key or building the chain counts as an
                // incompatible certificate instead of aborting the listing.
                return false;
            }
        }

        private bool IsAlgorithmCompatible(string algoName)
        {
            // Matches the signature algorithm's friendly name exactly against six SHA-2 RSA and
            // ECDSA names. Anything else, such as sha1RSA or a null name, is rejected.
            return algoName == "sha256RSA" ||
            algoName == "sha512RSA" ||
            algoName == "sha384RSA" ||
            algoName == "sha512ECDSA" ||
            algoName == "sha384ECDSA" ||
            algoName == "sha256ECDSA";
        }

        private bool UsageHasNonRepudiationCertificate(X509Certificate2 certificate)
        {
            // Returns true only if some key usage extension sets the NonRepudiation bit, so a
            // certificate with no key usage extension is filtered out.
            var usageHasNRCert = certificate.Extensions.OfType<X509KeyUsageExtension>().Any(usageExtension => (usageExtension.KeyUsages & X509KeyUsageFlags.NonRepudiation) == X509KeyUsageFlags.NonRepudiation);
            _logger.Info($"\tUsage has non repudiation certificate: {usageHasNRCert}").Log();
            return usageHasNRCert;
        }

        /// <summary>
        /// Rebuild certificate chain an check is revocated
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="chainPolicy"></param>
        /// <returns>Return true if certificate not revocated.</returns>
        private static bool BuildCertificateChain(X509Certificate2 certificate, X509ChainPolicy chainPolicy)
        {
            bool isChainValidate;
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy = chainPolicy;
                // Build returns false when the chain has any error status the policy does not
                // ignore. Examples are a revoked or expired certificate, an untrusted root, or
                // revocation data that cannot be fetched.
                isChainValidate = chain.Build(certificate);
            }
            return isChainValidate;
        }
    }
}
