/*
 * Creates watchers for a root path, optionally with a filter.
 */
namespace ZenvoTro.Core
{
    public interface IFileSystemWatcherFactory
    {
        IFileSystemWatcher GetFileSystemWatcher(string root);
        IFileSystemWatcher GetFileSystemWatcher(string root, string filter);
    }
}
