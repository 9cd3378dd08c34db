/*
 * Describes one collect: its identifier, status, creation date and the requests to sign its
 * documents. The signature and cancellation dates are nullable, so either can be absent.
 */
using System;
using System.Collections.Generic;

namespace SelbeVia.Core.Business
{
	public class CollectInfo
	{
		public string Id { get; set; }
		public CollectStatus Status { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime? SignatureDate { get; set; }
		public DateTime? CancellationDate { get; set; }
		public IList<SignatureRequest> SignatureRequest { get; set; }
	}
}
