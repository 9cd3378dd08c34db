/*
 * Holds name and base-path pairs for extra API contexts that sit beside the AsgardHome context.
 */
namespace ZenvoTro.Communication.CommunicationServices
{
    public static class AsgardExtraApiContexts
    {
        public const string AuthApiContextName = "AuthApi";
        public const string PublicAuthContextName = "PublicAuth";

        public static readonly string AuthApiContextValue = "/auth/api/";
        public static readonly string PublicAuthContextValue = "/auth/public/";
    }
}
