/*
 * Communication error carrying a server exception code alongside the message and optional inner
 * exception.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ServerException : CommunicationException
    {
        public ServerExceptionCode Code { get; }
        public ServerException(string message, ServerExceptionCode code, Exception inner = null) : base(message, inner)
        {
            Code = code;
        }
    }
}
