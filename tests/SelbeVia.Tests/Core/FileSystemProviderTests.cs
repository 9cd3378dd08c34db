/*
 * Checks the file system provider against a real temporary folder. A file handle taken before the
 * file exists reports absence, then presence and the same bytes after writing. Its folder reports
 * being in use only while another stream holds the file open.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZenvoTro.Core.FileSystem;
using ZenvoTro.FileSystem;

namespace SelbeVia.Tests.Core
{
    public class FileSystemProviderTests
    {
        [Fact]
        public async Task ReadsWritesAndTellsExistenceAndUse()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var fileSystem = new FileSystemProvider();
            ILocalFile file = await fileSystem.GetFileAsync(Path.Combine(root, "signed.pdf"));
            ILocalFolder folder = await fileSystem.GetFolderAsync(root);

            Assert.False(await file.ExistsAsync());
            await file.WriteAllBytesAsync(new byte[] { 1, 2, 3 });
            Assert.True(await file.ExistsAsync());
            Assert.Equal(new byte[] { 1, 2, 3 }, await file.ReadAllBytesAsync());

            Assert.False(await folder.IsInUseAsync());
            // FileShare.None takes an exclusive handle, which the in-use check inside the block is
            // expected to see. Disposing it before the deletion below lets the folder be removed.
            using (new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.True(await folder.IsInUseAsync());
            }

            Directory.Delete(root, true);
        }
    }
}
