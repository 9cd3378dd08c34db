/*
 * Contract mapping a file extension to a MIME type string.
 */
namespace ZenvoTro.Core.Business
{
    public interface IMimeTypeResolver
    {
        string GetMimeTypeForExtension(string extension);
    }
}
