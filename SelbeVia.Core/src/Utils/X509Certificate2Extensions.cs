/*
 * Certificate helpers: names come from the friendly, subject or issuer name fields. Hashes are
 * taken over the public-only DER export, and the string variants pass the hash bytes through
 * ToHexStringUpper.
 */
using ZenvoTro.Util;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SelbeVia.Core.Utils
{
	public static class X509Certificate2Extensions
	{
		public static string GetCommonName(this X509Certificate2 certificate)
		{
			// Prefers the friendly name, and falls back to the subject's simple name only when the
			// friendly name is null or empty.
			if(string.IsNullOrEmpty(certificate.FriendlyName))
			{
				return certificate.GetNameInfo(X509NameType.SimpleName, false);
			}
			return certificate.FriendlyName;
		}

		public static string GetIssuerCommonName(this X509Certificate2 certificate)
		{
			// The true argument reads the issuer rather than the subject, asking for its DNS name.
			return certificate.GetNameInfo(X509NameType.DnsName, true);
		}

		public static byte[] ExportPublicDERCertificate(this X509Certificate2 privateX509Certificate)
		{
			// X509ContentType.Cert exports only the public certificate in DER form and leaves out
			// any private key.
			return privateX509Certificate.Export(X509ContentType.Cert);
		}

		public static X509Certificate2 GetPublicCertificate(this X509Certificate2 privateX509Certificate)
		{
			return new X509Certificate2(ExportPublicDERCertificate(privateX509Certificate));
		}

		public static byte[] GetCertHash(this X509Certificate2 certificate, HashAlgorithmName hashAlgorithmName)
		{
			var hashAlgo = HashAlgorithm.Create(hashAlgorithmName.Name);
			// HashAlgorithm.Create returns null for an unrecognised name, and that null is turned
			// into an ArgumentException.
			if (hashAlgo == null)
			{
				throw new ArgumentException("The provided Hash algorithm is invalid.", nameof(hashAlgorithmName));
			}
			var publicKeyDER = certificate.ExportPublicDERCertificate();
			return hashAlgo.ComputeHash(publicKeyDER);
		}

		public static string GetCertHashString(this X509Certificate2 certificate, HashAlgorithmName hashAlgorithmName)
		{
			return GetCertHash(certificate, hashAlgorithmName).ToHexStringUpper();
		}

		public static byte[] GetSha256CertHash(this X509Certificate2 certificate)
		{
			return GetCertHash(certificate, HashAlgorithmName.SHA256);
		}

		public static string GetSha256CertHashString(this X509Certificate2 certificate)
		{
			return GetCertHashString(certificate, HashAlgorithmName.SHA256);
		}
	}
}
