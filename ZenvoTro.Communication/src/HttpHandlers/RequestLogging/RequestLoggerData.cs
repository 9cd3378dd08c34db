using System.IO;

namespace ZenvoTro.Communication.HttpHandlers.RequestLogging
{
	/// <summary>
	/// Holds where one request/response exchange is logged; the header strings are filled in later,
	/// only when headers are kept out of the streams.
	/// </summary>
	public class RequestLoggerData
	{
		/// <summary>
		/// Not null if WriteHeadersToStreams is false, this contains the headers (including a line containing only the request full URL at the beginning)
		/// </summary>
		public string RequestHeaders { get; set; }

		/// <summary>
		/// Not null if WriteHeadersToStreams is false, this contains the headers (including the http status line at the beginning)
		/// </summary>
		public string ResponseHeaders { get; set; }

		public Stream RequestLogStream { get; }
		public Stream ResponseLogStream { get; }

		/// <summary>
		/// If this is false, RequestHeaders or ResponseHeaders are not null and contains the headers which are not written to the streams anymore
		/// </summary>
		public bool WriteHeadersToStreams { get; }

		/// <summary>
		/// Both streams may be the same instance, as FileStreamRequestLoggerProvider passes, so
		/// disposing one closes the other.
		/// </summary>
		public RequestLoggerData(Stream requestLogStream, Stream responseLogStream, bool writeHeadersToStreams)
		{
			RequestLogStream = requestLogStream;
			ResponseLogStream = responseLogStream;
			WriteHeadersToStreams = writeHeadersToStreams;
		}
	}
}
