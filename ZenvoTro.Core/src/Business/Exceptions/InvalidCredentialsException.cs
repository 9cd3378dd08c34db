/*
 * Authentication failure that keeps the HTTP authentication challenges, as header values, that
 * came with the rejection.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InvalidCredentialsException : AuthenticationException
    {
        /// <summary>
        /// Stored exactly as passed, so it may be null or empty.
        /// </summary>
        public IReadOnlyList<AuthenticationHeaderValue> Challenges { get; }
        public InvalidCredentialsException(IReadOnlyList<AuthenticationHeaderValue> challenges, string message = "Invalid credentials", Exception inner = null) : base(message, inner)
        {
            Challenges = challenges;
        }
    }
}
