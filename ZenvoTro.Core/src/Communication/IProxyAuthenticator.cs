using System;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// Asks the user for proxy credentials when a proxy requires authentication.
    /// </summary>
    public interface IProxyAuthenticator
    {
        /// <summary>
        /// Raised when a proxy refused the credentials; a handler fills the arguments and sets <see cref="NewProxyCredentialsNeededEventArgs.Handled"/>.
        /// </summary>
        event EventHandler<NewProxyCredentialsNeededEventArgs> NewProxyCredentialsNeeded;
    }
}
