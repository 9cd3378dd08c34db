using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenvoTro.Mvvm
{
    /// <summary>
    /// Lets the user pick files.
    /// </summary>
    public interface IFilePicker<T>
    {
        /// <summary>
        /// Lets the user pick one file; null when the user cancels.
        /// </summary>
        Task<T> PickFileAsync(FilePickerOptions options = null);

        /// <summary>
        /// Lets the user pick files; empty when the user cancels.
        /// </summary>
        Task<IEnumerable<T>> PickFilesAsync(FilePickerOptions options = null);
    }
}
