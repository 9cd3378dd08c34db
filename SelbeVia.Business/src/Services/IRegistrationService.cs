using System;
using System.Threading.Tasks;

namespace SelbeVia.Business.Services
{
    /// <summary>
    /// Registers the application code with the signing server.
    /// </summary>
    public interface IRegistrationService
    {
        /// <summary>
        /// Raised once the client of the application code is known.
        /// </summary>
        event EventHandler UserRegistered;

        /// <summary>
        /// Reads the client of the application code into <see cref="Settings.UserSettings"/>.
        /// </summary>
        /// <exception cref="Core.Exceptions.UnknownApplicationCodeException">The server does not know the code.</exception>
        Task RegisterUserAsync(string applicationCode);
    }
}
