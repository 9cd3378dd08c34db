/*
 * Adds nothing to ShareByLinkCreationOptions, so multi-link shares use the same option set.
 */
namespace ZenvoTro.Core.Business.Sharing
{
    public class ShareByMultiLinkCreationOptions : ShareByLinkCreationOptions
    {
    }
}
