/*
 * Result of a resume check; Unspecified is the zero default, Yes allows resuming.
 */
namespace ZenvoTro.Core.Business
{
    public enum CanResume
    {
        Unspecified,
        Yes,
        UnknownResumeKey,
        ItemNotFound,
        ItemIsLocked,
        ItemIsUploading,
        ItemIsComplete,
        HashesDontMatch
    }
}
