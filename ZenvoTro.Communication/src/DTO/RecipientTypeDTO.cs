/*
 * Kind of recipient, written by StringEnumConverter as CONTACT, GROUP or EMAIL; Contact is 0 and
 * so the default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZenvoTro.Communication.DTO
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum RecipientTypeDTO
    {
        [EnumMember(Value = "CONTACT")]
        Contact,
        [EnumMember(Value = "GROUP")]
        Group,
        [EnumMember(Value = "EMAIL")]
        Email
    }
}
