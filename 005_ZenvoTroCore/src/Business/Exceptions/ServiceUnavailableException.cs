using System;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class ServiceUnavailableException : CommunicationException
    {
        private readonly TimeSpan? _retryAfter;

        public TimeSpan? RetryAfter => _retryAfter;
    }
}
