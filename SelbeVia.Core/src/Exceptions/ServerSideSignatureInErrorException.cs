/*
 * Marker exception with no message or data; catch sites distinguish it by type alone.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
	public class ServerSideSignatureInErrorException : Exception
	{
		public ServerSideSignatureInErrorException() : base()
		{

		}
	}
}
