using System.IO;
using System.Threading.Tasks;

namespace ZenvoTro.Core.FileSystem
{
    /// <summary>
    /// A local file.
    /// </summary>
    public interface ILocalFile : ILocalFileSystemEntry
    {
        Task<Stream> OpenReadAsync();

        /// <summary>
        /// Opens the file for writing, creating it if needed. The content is kept: the stream starts at its beginning.
        /// </summary>
        Task<Stream> OpenWriteAsync();

        /// <summary>
        /// Opens with the given mode, access and share; each value equals its FileMode, FileAccess
        /// or FileShare counterpart.
        /// </summary>
        Task<Stream> OpenAsync(LocalFileMode mode, LocalFileAccess access, LocalFileShare share, LocalFileAttributes attributes);
        Task<long> GetSizeAsync();
        Task<ILocalFolder> GetParentAsync();
        Task DeleteAsync();

        /// <summary>
        /// Renames the file within its folder; the entry then stands for the renamed file.
        /// </summary>
        Task RenameAsync(string newName);

        /// <summary>
        /// Replaces this file with <paramref name="source"/>, which is moved here.
        /// </summary>
        Task ReplaceWithAsync(ILocalFile source);

        /// <summary>
        /// Reads the whole content into one array held in memory.
        /// </summary>
        Task<byte[]> ReadAllBytesAsync();

        /// <summary>
        /// Writes the bytes as the whole content of the file.
        /// </summary>
        Task WriteAllBytesAsync(byte[] bytes);
    }
}
