/*
 * Groups digests to sign, starting with an empty list so entries can be appended.
 */
using System.Collections.Generic;

namespace SelbeVia.Core.Business
{
	public class Digests
	{
		public Digests()
		{
			DigestToSigns = new List<DigestToSign>();
		}
		public IList<DigestToSign> DigestToSigns { get; set; }
	}
}
