/*
 * Stages of a signing run, from initialization through completion, error or cancellation.
 */
namespace SelbeVia.Core.Business
{
    public enum ProgressStep
    {
        Init,
        AccessToken,
        Signing,
        Downloading,
        Processing,
        Completed,
        CompletedWithError,
        Cancel
    }
}
