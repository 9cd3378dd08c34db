/*
 * Carries a signed document's content, identifier and name as strings.
 */
namespace SelbeVia.Core.Business
{
	public class SignedDocument
	{
		public string Content { get; set; }
		public string DocumentId { get; set; }
		public string Name { get; set; }
	}
}
