/*
 * Storage for OAuth credentials: synchronous read, asynchronous save and clear, and a change
 * event.
 */
using System;
using System.Threading.Tasks;

namespace ZenvoTro.Core.Business
{
    public interface IOAuthCredentialsStore
    {
        OAuthCredentials GetCredentials();
        Task SaveCredentialsAsync(OAuthCredentials credentials);
        Task ClearCredentialsAsync();
        event EventHandler CredentialsChanged;
    }
}
