using System.Threading.Tasks;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Writes the application and system information that support needs beside the logs.
    /// </summary>
    public interface IAppInfoLogger
    {
        /// <summary>
        /// Writes the support information file into the application's user data folder.
        /// </summary>
        Task WriteSupportInfoFileAsync();
    }
}
