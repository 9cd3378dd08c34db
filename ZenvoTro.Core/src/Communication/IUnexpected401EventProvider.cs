using System;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// Tells when the server unexpectedly answers 401 (Unauthorized): the session is no longer valid.
    /// </summary>
    public interface IUnexpected401EventProvider
    {
        /// <summary>
        /// This uses plain EventArgs, so handlers learn only that a 401 happened.
        /// </summary>
        event EventHandler Unexpected401;
    }
}
