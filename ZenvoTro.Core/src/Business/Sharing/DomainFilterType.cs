/*
 * Whether a domain filter includes or excludes; Include is 0, the default.
 */
namespace ZenvoTro.Core.Business.Sharing
{
    public enum DomainFilterType
    {
        Include,
        Exclude
    }
}
