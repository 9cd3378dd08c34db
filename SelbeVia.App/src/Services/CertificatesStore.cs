/*
 * Lists the certificates of one Windows certificate store lazily. The store is opened read-only on
 * the first MoveNext and closed when enumeration ends or the enumerator is disposed.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace SelbeVia.App.Services
{
    public class CertificatesStore : ICertificatesStore
    {
        /// <inheritdoc />
        public IEnumerable<X509Certificate2> GetCertificates(StoreName storeName, StoreLocation storeLocation)
        {
            using (var store = new X509Store(storeName, storeLocation))
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (var cert in store.Certificates)
                {
                    yield return cert;
                }
            }
        }
    }
}
