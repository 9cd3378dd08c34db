using Newtonsoft.Json.Serialization;

namespace ZenvoTro.Business.Jwt
{
    /// <summary>
    /// Maps the camel case names of the token claims to the members of the DTOs.
    /// </summary>
    public class DTOContractResolver : DefaultContractResolver
    {
        public DTOContractResolver()
        {
            // Claims are camel case, so a "userId" claim fills a UserId member.
            NamingStrategy = new CamelCaseNamingStrategy();
        }
    }
}
