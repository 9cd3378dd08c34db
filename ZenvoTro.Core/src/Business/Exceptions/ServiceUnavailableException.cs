/*
 * Service-unavailable communication error with an optional retry delay; RetryAfter is null when
 * the caller passed none.
 */
using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ServiceUnavailableException : CommunicationException
    {
        private readonly TimeSpan? _retryAfter;

        public ServiceUnavailableException(TimeSpan? retryAfter = null, Exception inner = null) : base("The service is unavailable", inner)
        {
            _retryAfter = retryAfter;
        }

        public TimeSpan? RetryAfter => _retryAfter;
    }
}
