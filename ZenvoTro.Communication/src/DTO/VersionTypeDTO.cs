/*
 * Version kind and versioning mode enums; in each, None is 0 and has no wire string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
namespace ZenvoTro.Communication.DTO
{
    /// <summary>
    /// Carries no converter attribute, unlike VersioningModeDTO below.
    /// </summary>
    internal enum VersionTypeDTO
    {
        None,
        [EnumMember(Value = "VERSIONNED")]
        Versioned,
        [EnumMember(Value = "VERSION")]
        Version,
    }

    [JsonConverter(typeof(StringEnumConverter))]
    internal enum VersioningModeDTO
    {
        None,
        [EnumMember(Value = "OVERWRITE")]
        Overwrite,
        [EnumMember(Value = "VERSION")]
        Version
    }
}
