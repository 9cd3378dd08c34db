/*
 * Sets a current token, returning an IDisposable handle, and reads the current token back.
 */
using System;

namespace ZenvoTro.Core.Business
{
    public interface ITokenAuthenticationManager
    {
        IDisposable SetCurrentToken(string token);

        string GetCurrentToken();
    }
}
