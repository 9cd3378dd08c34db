/*
 * Classifies file names into FileKind values and exposes the folder kind.
 */
namespace ZenvoTro.Core.Business
{
    public interface IFileKindResolver
    {
        FileKind GetFileKind(string fileName);
        FileKind Folder { get; }
    }
}
