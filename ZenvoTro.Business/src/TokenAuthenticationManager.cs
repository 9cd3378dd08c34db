/*
 * Stores an authentication token in the call context, so code further along the same logical flow
 * can read it with GetCurrentToken without receiving it as a parameter.
 */
using System;
using ZenvoTro.Core.Business;
using ZenvoTro.Util;
using ZenvoTro.Util.Threading;

namespace ZenvoTro.Business
{
    /// <summary>
    /// <inheritdoc cref="ITokenAuthenticationManager" />
    /// </summary>
    public class TokenAuthenticationManager : ITokenAuthenticationManager
    {
        private const string TokenKeyName = "TransferAuthenticationToken";

        /// <inheritdoc />
        public IDisposable SetCurrentToken(string token)
        {
            var previous = GetCurrentToken();

            CallContext.SetData(TokenKeyName, token);

            // Disposing restores the token that was current before this call, so nested
            // SetCurrentToken scopes unwind in order.
            return new DisposableAction(() => CallContext.SetData(TokenKeyName, previous));
        }

        /// <inheritdoc />
        public string GetCurrentToken()
        {
            // The cast relies on only strings being stored under this key, which is what
            // SetCurrentToken stores.
            return (string) CallContext.GetData(TokenKeyName);
        }
    }
}
