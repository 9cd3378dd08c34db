using System;
using System.Runtime.CompilerServices;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Helper class for working with the logger API.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Gets an <see cref="ILogger"/> instance by type.
        /// </summary>
        /// <typeparam name="T">The type to request loggers from.</typeparam>
        /// <returns>An instance of a <see cref="ILogger"/> class.</returns>
        public static ILogger ForType<T>()
        {
            return ForType(typeof(T));
        }

        /// <summary>
        /// Gets an <see cref="ILogger"/> instance by type.
        /// </summary>
        /// <param name="type">The <see cref="Type"/> to gain access to.</param>
        /// <returns>An instance of a <see cref="ILogger"/> class.</returns>
        public static ILogger ForType(Type type)
        {
            // Uses the factory set through SetFactory, or else a default whose loggers discard
            // every entry. Loggers created before SetFactory keep the default factory.
            return (_factory ?? _defaultFactory).CreateLogger(type);
        }

        /// <summary>
        /// Sets a specific <see cref="ILoggerFactory"/> for usage across the application.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public static void SetFactory(ILoggerFactory factory)
        {
            _factory = factory;
        }

        private static readonly ILoggerFactory _defaultFactory = new DefaultLoggerFactory();

        private class DefaultLoggerFactory : ILoggerFactory
        {
            public ILogger CreateLogger(Type type)
                => new DefaultLogger(type);

            public void ArchivePreviousLogs()
            { }

            public void SetDetailedLogLevel(bool enableDetailedLogLevel)
            { }
        }

        private class DefaultLogger : LoggerBase
        {
            public DefaultLogger(Type type)
                : base(type, true)
            { }

            /// <summary>
            /// Discards the entry. Reading Exception only makes its getter run.
            /// </summary>
            public override void WriteCore<T>(T entry)
            {
                // Just in case to trigger an error
                _ = entry.Exception;
            }
        }

        /// <summary>
        /// Not synchronized, so SetFactory has to run before loggers are requested.
        /// </summary>
        private static ILoggerFactory _factory;
    }
}
