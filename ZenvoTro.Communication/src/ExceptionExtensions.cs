/*
 * Decides whether an exception, or any exception in its InnerException chain, signals a network
 * failure. It checks socket errors by type name, IO errors by a stack trace mentioning
 * System.Net.ConnectStream, and WebExceptions by a fixed set of statuses. The first match returns
 * true.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace ZenvoTro.Communication
{
    public static class ExceptionExtensions
    {
        public static bool IsNetworkRelatedError(this System.Exception initialException)
        {
            for (var ex = initialException; ex != null; ex = ex.InnerException)
            {
                // Check if it is a network relative exception based on more or less "internal" calls
            	if (ex.GetType().FullName == "System.Net.Sockets.SocketException")
            		return true;
            	else if (ex is IOException && (ex.StackTrace?.Contains("System.Net.ConnectStream") ?? false))
            		return true;
            	else if (ex is WebException && IsNetworkError(((WebException)ex).Status))
            		return true;
            }
            return false;
        }

        /// <summary>
        /// Any other status, such as ProtocolError for an HTTP error response, counts as not
        /// network-related.
        /// </summary>
        private static bool IsNetworkError(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.PipelineFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.Timeout:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return true;
            }

            return false;
        }
    }
}
