/*
 * Exception type that carries only a message string and adds nothing else.
 */
using System;

namespace ZenvoTro.Windows.Business.RestartManager
{
	public class RestartManagerException : Exception
	{
		public RestartManagerException(string message)
			: base(message)
		{

		}
	}
}
