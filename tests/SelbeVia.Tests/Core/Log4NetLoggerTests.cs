/*
 * Sends a log4net memory appender into the repository of the logger factory's assembly and writes
 * one error entry through the fluent logger. It then checks that the entry keeps its level,
 * message, exception and calling member name.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Config;
using Level = log4net.Core.Level;
using LoggingEvent = log4net.Core.LoggingEvent;
using Xunit;
using ZenvoTro.Core.Logging;
using ZenvoTro.Core.Logging.Log4Net;

namespace SelbeVia.Tests.Core
{
    public class Log4NetLoggerTests
    {
        [Fact]
        public void LoggerWritesEntryWithMessageAndException()
        {
            ILogger logger = new Log4NetLoggerFactory(new TestAppInfoProvider()).CreateLogger<Log4NetLoggerTests>();
            var appender = new MemoryAppender();
            // The appender goes on the repository of the factory's assembly, because the logger
            // created above writes there.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log4NetLoggerFactory).Assembly), appender);
            var exception = new InvalidOperationException("disk full");

            logger.Error().WithException(exception).WithMessage("Export failed").Log();

            // Other code may log to the same repository, so the filter keeps only entries whose
            // logger name is this class.
            LoggingEvent entry = Assert.Single(appender.GetEvents(), e => e.LoggerName == typeof(Log4NetLoggerTests).ToString());
            Assert.Equal(Level.Error, entry.Level);
            Assert.Equal("Export failed", entry.RenderedMessage);
            Assert.Same(exception, entry.ExceptionObject);
            // The entry is expected to carry the calling method's name as the memberName property.
            Assert.Equal(nameof(LoggerWritesEntryWithMessageAndException), entry.Properties["memberName"]);
        }
    }
}
