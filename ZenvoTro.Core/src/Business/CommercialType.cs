/*
 * Upper-case string constants for the two commercial type names.
 */
namespace ZenvoTro.Core.Business
{
    public static class CommercialType
    {
        public const string Extranet = "EXTRANET";
        public const string PostFiles = "POSTFILES";
    }
}
