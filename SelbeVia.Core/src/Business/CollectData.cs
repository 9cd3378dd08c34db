/*
 * Pairs a collect identifier with its signed documents. Documents starts as an empty list, so
 * adding needs no null check.
 */
using System.Collections.Generic;

namespace SelbeVia.Core.Business
{
	public class CollectData
	{
		public CollectData()
		{
			Documents = new List<SignedDocument>();
		}
		public string CollectId { get; set; }
		public IList<SignedDocument> Documents { get; set; }
	}
}
