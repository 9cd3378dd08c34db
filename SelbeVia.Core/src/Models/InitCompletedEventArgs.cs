/*
 * Event data telling whether initialization ended with a folder identifier.
 */
using System;

namespace SelbeVia.Core.Models
{
	public class InitCompletedEventArgs : EventArgs
	{
		public InitCompletedEventArgs(bool hasFolderId)
		{
			HasFolderId = hasFolderId;
		}

		public bool HasFolderId { get; }
	}
}
