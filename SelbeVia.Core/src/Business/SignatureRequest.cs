/*
 * Ties a document and its collect to the digest string to be signed.
 */
namespace SelbeVia.Core.Business
{
	public class SignatureRequest
	{
		public string DocumentId { get; set; }
		public string CollectId { get; set; }
		public string DigestToSign { get; set; }
	}
}
