/*
 * Authentication scheme values; None is the zero default.
 */
namespace ZenvoTro.Core.Business
{
    public enum AuthenticationType
    {
        None,
        Basic,
        Saml,
        Kerberos,
        Ntlm,
        Anonymous,
        Unknown,
        Deduced
    }
}
