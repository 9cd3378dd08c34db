/*
 * Proxy variant of invalid credentials with the same challenge list and only a proxy-specific
 * default message; handlers for the base type also catch it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace ZenvoTro.Core.Business.Exceptions
{
    public class InvalidProxyCredentialsException : InvalidCredentialsException
    {
        public InvalidProxyCredentialsException(IReadOnlyList<AuthenticationHeaderValue> challenges, string message = "Proxy: invalid username or password", Exception inner = null) : base(challenges, message, inner)
        {
        }
    }
}
