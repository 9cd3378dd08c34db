/*
 * Wraps one local file path and does each operation with a synchronous File or FileStream call
 * returned as a completed task, except the whole-file read and write, which use the framework's
 * async methods. The path changes only through RenameAsync, so every other member acts on the
 * current name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ZenvoTro.Core.FileSystem;

namespace ZenvoTro.FileSystem
{
    /// <summary>
    /// A file of the local file system.
    /// </summary>
    public class LocalFile : LocalFileSystemEntry, ILocalFile
    {
        public LocalFile(string path) : base(path)
        {
        }

        public override DateTime ModificationDateUtc
        {
            get => File.GetLastWriteTimeUtc(Path);
            set => File.SetLastWriteTimeUtc(Path, value);
        }

        public override Task<bool> ExistsAsync() => Task.FromResult(File.Exists(Path));

        public override Task<ILocalFileSystemEntry> CopyAsync(ILocalFolder destination)
        {
            // The copy keeps this file's name inside the destination, overwriting any file already
            // there.
            string target = System.IO.Path.Combine(destination.Path, Name);
            File.Copy(Path, target, true);
            return Task.FromResult<ILocalFileSystemEntry>(new LocalFile(target));
        }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(Path));

        /// <summary>
        /// OpenOrCreate keeps an existing file's length, and writing starts at its first byte.
        /// </summary>
        public Task<Stream> OpenWriteAsync() => Task.FromResult<Stream>(new FileStream(Path, FileMode.OpenOrCreate, FileAccess.Write));

        public Task<Stream> OpenAsync(LocalFileMode mode, LocalFileAccess access, LocalFileShare share, LocalFileAttributes attributes)
        {
            // The casts need the local mode, access and share values to match their System.IO
            // counterparts numerically; attributes are added to the existing ones only after the
            // file is open.
            var stream = new FileStream(Path, (FileMode)mode, (FileAccess)access, (FileShare)share);
            if (attributes != LocalFileAttributes.None)
            {
                Attributes |= attributes;
            }

            return Task.FromResult<Stream>(stream);
        }

        public Task<long> GetSizeAsync() => Task.FromResult(new FileInfo(Path).Length);

        public Task<ILocalFolder> GetParentAsync() => Task.FromResult<ILocalFolder>(new LocalFolder(System.IO.Path.GetDirectoryName(Path)));

        public Task DeleteAsync()
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task RenameAsync(string newName)
        {
            string target = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), newName);
            File.Move(Path, target);
            // Path is set only after the move succeeds, so a failed move leaves this object on the
            // old file.
            Path = target;
            return Task.CompletedTask;
        }

        public Task ReplaceWithAsync(ILocalFile source)
        {
            // The source file takes this file's place and leaves its old path; null keeps no
            // backup.
            File.Replace(source.Path, Path, null);
            return Task.CompletedTask;
        }

        public Task<byte[]> ReadAllBytesAsync() => File.ReadAllBytesAsync(Path);

        public Task WriteAllBytesAsync(byte[] bytes) => File.WriteAllBytesAsync(Path, bytes);
    }
}
