/*
 * Exception carrying no message or data, told apart from others only by its type.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
	public class CallbackFailedException : Exception
	{
		public CallbackFailedException() : base()
		{

		}
	}
}
