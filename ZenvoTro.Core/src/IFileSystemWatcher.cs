/*
 * Disposable watcher started and stopped explicitly, raising modification and error events with
 * System.IO argument types.
 */
using System;
using System.IO;

namespace ZenvoTro.Core
{
    public interface IFileSystemWatcher : IDisposable
    {
        void Start();
        void Stop();
        event EventHandler<FileSystemEventArgs> Modification;
        event EventHandler<ErrorEventArgs> Error;
    }
}
