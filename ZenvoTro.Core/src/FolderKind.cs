/*
 * Folder categories; plain Folder is the zero default.
 */
namespace ZenvoTro.Core
{
    public enum FolderKind
    {
        Folder,
        CollaborationMine,
        CollaborationTheirs,
        Dropbox
    }
}
