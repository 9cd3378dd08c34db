/*
 * Sharing enums: a mode (mail or link) and a type, the latter written by StringEnumConverter as
 * its EnumMember strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// With no converter attribute, its JSON form follows the serializer settings in use; the
    /// EnumMember strings apply only under a string enum converter.
    /// </summary>
    internal enum SharingModeDTO
    {
        [EnumMember(Value = "MAIL")]
        Mail,
        [EnumMember(Value = "LINK")]
        Link
    }

    [JsonConverter(typeof(StringEnumConverter))]
    internal enum SharingTypeDTO
    {
        [EnumMember(Value = "CLASSIC")]
        Classic,
        [EnumMember(Value = "VIEW_ONLY")]
        ViewOnly,
        [EnumMember(Value = "DROP_BOX")]
        DropBox,
        [EnumMember(Value = "COLLABORATIVE")]
        Collaborative,
        [EnumMember(Value = "MULTILINK")]
        MultiLink
    }
}
