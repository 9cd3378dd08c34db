/*
 * Lists the Windows shell libraries by finding the .library-ms files in the Libraries known
 * folder, loading each one by name, and resolving its member folders through the injected
 * FileSystem. FileSystem is set by Unity property injection and must be present before any method
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenvoTro.Core;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.Util.IO;
using Microsoft.WindowsAPICodePack.Shell;
using Unity;

namespace ZenvoTro.Windows.Win32
{
    public class LibraryProvider : ILibraryProvider
    {
        [Dependency]
        public IFileSystemProvider FileSystem { get; set; }

        public bool IsPlatformSupported => ShellLibrary.IsPlatformSupported;

        /// <summary>
        /// Returns the Libraries folder, or null when it doesn't exist or looking it up throws.
        /// </summary>
        public Task<ILocalFolder> GetLibrariesFolderAsync()
        {
            // Only exceptions thrown before the task is returned become null; a failure inside the
            // returned task still surfaces to the awaiter.
            try
            {
                return ShellLibrary.LibrariesKnownFolder is { } known
                    ? this.FileSystem.GetFolderAsync(known.Path)
                    : Task.FromResult<ILocalFolder>(null);
            }
            catch
            {
                return Task.FromResult<ILocalFolder>(null);
            }
        }

        public async Task<IEnumerable<ILibrary>> GetLibrariesAsync()
        {
            var result = new List<ILibrary>();
            foreach (var file in await this.GetLibraryFilesAsync())
            {
                // ShellLibrary.Load takes the library name without the .library-ms extension.
                var name = PathHelper.GetFileNameWithoutExtension(file.Name);
                var children = new List<ILocalFolder>();
                string displayName;
                using (var library = ShellLibrary.Load(name, false))
                {
                    displayName = library.GetDisplayName(DisplayNameType.Default);
                    foreach (var folder in library)
                    {
                        // Each member folder is resolved in the library's order while the library
                        // is still loaded.
                        children.Add(await this.FileSystem.GetFolderAsync(folder.Path));
                    }
                }
                result.Add(new Library(name, file, children, displayName));
            }
            return result;
        }

        private async Task<IEnumerable<ILocalFile>> GetLibraryFilesAsync()
        {
            // With no Libraries folder there are no library files, so an empty sequence is
            // returned.
            if (!(ShellLibrary.LibrariesKnownFolder is { } known))
            {
                return Enumerable.Empty<ILocalFile>();
            }

            var folder = await this.FileSystem.GetFolderAsync(known.Path);

            return await folder.GetFilesAsync("*.library-ms");
        }
    }
}
