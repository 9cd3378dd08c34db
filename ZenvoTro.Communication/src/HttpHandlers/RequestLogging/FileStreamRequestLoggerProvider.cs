/*
 * Logs each request to a new file in the current directory; request and response share one stream,
 * and headers are written into it too.
 */
using System;
using System.Net.Http;

namespace ZenvoTro.Communication.HttpHandlers.RequestLogging
{
	public class FileStreamRequestLoggerProvider : IRequestLoggerProvider
	{
		public RequestLoggerData GetLoggerDataForRequest(HttpMethod method, Uri requestUri)
		{
			var generatedFileUri = requestUri.GetComponents(UriComponents.Host | UriComponents.Path, UriFormat.Unescaped);

			// The name joins the local time to 100-nanosecond precision, the method and the
			// escaped host and path; CreateNew throws if that file already exists.
			var stream = new System.IO.FileStream($"{DateTimeOffset.Now:yyyy-MM-ddTHH.mm.ss.fffffff} {method} {Uri.EscapeDataString(generatedFileUri)}.log", System.IO.FileMode.CreateNew);
			return new RequestLoggerData(stream, stream, true);
		}

		public void SignalEndOfLog(RequestLoggerData forLoggerData)
		{
			forLoggerData.RequestLogStream.Dispose();
		}
	}
}
