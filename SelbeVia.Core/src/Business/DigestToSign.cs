/*
 * Links a document identifier to a digest string and its signature format.
 */
namespace SelbeVia.Core.Business
{
	public class DigestToSign
	{
		public string DocumentId { get; set; }
		public string Digest { get; set; }
		public SignType Kind { get; set; }
	}
}
