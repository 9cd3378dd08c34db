/*
 * Exception with no message or data, identified only by its type.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
	public class ServerTimeOutException : Exception
	{
		public ServerTimeOutException() : base()
		{

		}
	}
}
