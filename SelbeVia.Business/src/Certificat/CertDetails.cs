namespace SelbeVia.Business.Certificat
{
    /// <summary>
    /// What the certificate pages show of a certificate.
    /// </summary>
    public class CertDetails
    {
        /// <summary>
        /// DistinguishedName and Issuer hold X.500 names.
        /// </summary>
        public string DistinguishedName { get; set; }
        public bool HasPrivateKey { get; set; }
        public string Name { get; set; }
        public string Issuer { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// The thumbprint is the hex string that identifies the certificate when looking it up in
        /// the store and when signing.
        /// </summary>
        public string CertificateThumprint { get; set; }

        /// <summary>
        /// The base64 DER of the whole certificate.
        /// </summary>
        public string PublicKey { get; set; }

        public string Algorithm { get; set; }
        /// <summary>
        /// The dates are text in the culture that was current when the object was filled.
        /// </summary>
        public string ExpirationDate { get; set; }
        public string EffectiveDate { get; set; }
    }
}
