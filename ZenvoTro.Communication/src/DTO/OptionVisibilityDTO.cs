/*
 * Visibility of an option, sent as HIDDEN, VISIBLE or READONLY; Hidden, being 0, is also the
 * default value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZenvoTro.Communication.DTO
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum OptionVisibilityDTO
    {
        [EnumMember(Value = "HIDDEN")]
        Hidden,
        [EnumMember(Value = "VISIBLE")]
        Visible,
        [EnumMember(Value = "READONLY")]
        ReadOnly
    }
}
