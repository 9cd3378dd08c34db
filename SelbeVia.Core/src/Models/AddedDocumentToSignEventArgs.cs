/*
 * Event data carrying the document that was just added to the signing list.
 */
using System;

namespace SelbeVia.Core.Models
{
	public class AddedDocumentToSignEventArgs : EventArgs
	{
		public AddedDocumentToSignEventArgs(Business.DocumentToSign documentToSign)
		{
			DocumentToSign = documentToSign;
		}

		public Business.DocumentToSign DocumentToSign { get; }
	}
}
