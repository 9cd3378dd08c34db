/*
 * Exception carrying a message, an optional inner exception and a SignServerExceptionCode that
 * callers can branch on.
 */
using System;

namespace SelbeVia.Core.Exceptions
{
	public class SignServerException : Exception
	{
		public SignServerExceptionCode Code { get; }

		public SignServerException(string message, SignServerExceptionCode code, Exception inner = null) : base(message, inner)
		{
			this.Code = code;
		}
	}
}
