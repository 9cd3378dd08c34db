/*
 * Communication error raised when an error response body cannot be parsed, keeping both the parse
 * failure and the raw body.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ErrorBodyParsingException : CommunicationException
    {
        public Exception ParsingError { get; }
        public string ErrorBody { get; }

        /// <summary>
        /// Null-conditional access keeps the message buildable even when parsingError is null.
        /// </summary>
        public ErrorBodyParsingException(Exception parsingError, string errorBody, Exception inner) : base($"Unable to parse an error response body: {parsingError?.GetType().FullName}: {parsingError?.Message}", inner)
        {
            ParsingError = parsingError;
            ErrorBody = errorBody;
        }
    }
}
