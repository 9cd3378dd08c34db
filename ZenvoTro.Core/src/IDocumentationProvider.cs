/*
 * Single-action contract that opens the documentation website.
 */
namespace ZenvoTro.Core
{
    public interface IDocumentationProvider
    {
        void OpenDocumentationWebsite();
    }
}
