using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace SelbeVia.App.Services
{
	/// <summary>
	/// Provides information about certificates of the platform-dependant certificat store.
	/// </summary>
	public interface ICertificatesStore
	{
		/// <summary>
		/// Gets the certificates that are stored into the specified certificate store.
		/// </summary>
		/// <param name="storeName">A value from the <see cref="StoreName"/> enumeration.</param>
		/// <param name="storeLocation">A value from the <see cref="StoreLocation"/> enumeration.</param>
		IEnumerable<X509Certificate2> GetCertificates(StoreName storeName, StoreLocation storeLocation);
	}
}
