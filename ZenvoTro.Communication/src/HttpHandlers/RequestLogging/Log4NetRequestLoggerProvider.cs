/*
 * Buffers each request body and response body in memory and, when the end of the log is signalled,
 * writes headers and bodies as one debug log message. Headers are kept as strings on the logger
 * data rather than written into the streams.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Text;
using ZenvoTro.Core.Logging;

namespace ZenvoTro.Communication.HttpHandlers.RequestLogging
{
	public class Log4NetRequestLoggerProvider : IRequestLoggerProvider
	{
		private readonly ILogger _logger;
		private readonly ConcurrentDictionary<RequestLoggerData, RequestLoggerData> _waitingForSignal = new ConcurrentDictionary<RequestLoggerData, RequestLoggerData>();

		public Log4NetRequestLoggerProvider(ILogger logger)
		{
			_logger = logger;
		}

		public RequestLoggerData GetLoggerDataForRequest(HttpMethod method, Uri requestUri)
		{
			var requestLogStream = new MemoryStream();
			var responseLogStream = new MemoryStream();
			var requestLoggerData = new RequestLoggerData(requestLogStream, responseLogStream, false);
			// Entries are keyed by reference, since RequestLoggerData does not override equality;
			// only registered data is logged when signalled.
			_waitingForSignal.TryAdd(requestLoggerData, requestLoggerData);
			return requestLoggerData;
		}

		public async void SignalEndOfLog(RequestLoggerData forLoggerData)
		{
			// Removing the entry first means a second signal for the same data, or data this
			// provider did not create, logs nothing.
			if (_waitingForSignal.TryRemove(forLoggerData, out var loggerData))
			{
				try
				{
					loggerData.RequestLogStream.Seek(0, SeekOrigin.Begin);
					loggerData.ResponseLogStream.Seek(0, SeekOrigin.Begin);
					using (var requestReader = new StreamReader(loggerData.RequestLogStream, Encoding.UTF8))
					using (var responseReader = new StreamReader(loggerData.ResponseLogStream, Encoding.UTF8))
					{
						var requestMessage = await requestReader.ReadToEndAsync();
						var responseMessage = await responseReader.ReadToEndAsync();
						

						var stringBuilder = new StringBuilder();
						stringBuilder.Append(loggerData.RequestHeaders);
						// NUL characters are stripped from both bodies before the message is
						// built.
						stringBuilder.Append(requestMessage.Replace("\0", ""));
						stringBuilder.Append(loggerData.ResponseHeaders);
						stringBuilder.Append(responseMessage.Replace("\0", ""));
						LogRequest(stringBuilder.ToString());
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void LogRequest(string message)
		{
			_logger.Debug().WithMessage("\n" + message).Log();
		}
	}
}
