using System.Threading.Tasks;

namespace ZenvoTro.Core.Logging
{
    /// <summary>
    /// Exports the log files as a zip archive, for support.
    /// </summary>
    public interface ILogExporter
    {
        /// <summary>
        /// Writes the archive to <paramref name="fileName"/>, then opens its folder.
        /// </summary>
        Task ExportLogToPathAsync(string fileName);

        /// <summary>
        /// Asks the user where to save the archive, then writes it.
        /// </summary>
        /// <returns><c>false</c> if the user cancelled.</returns>
        Task<bool> PromptExportLogAsync();
    }
}
