/*
 * Starts processes, optionally elevated, returning an IProcess handle, and finds the executable
 * associated with a document.
 */
namespace ZenvoTro.Core
{
    public interface ILauncher
    {
        IProcess Run(string fileName, string arguments = null, bool useShellExecute = true);
        IProcess RunAsAdmin(string fileName, string arguments = null, bool useShellExecute = true);
        FindAssociatedExecutableResult FindAssociatedExecutable(string documentPath);
    }
}
