/*
 * Share permission flags as a bit set handled by the flag converter named on the type; Read with
 * Write gives 3, and Share alone is 16.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using ZenvoTro.Core;
using System;

namespace ZenvoTro.Communication.DTO
{
    [Flags]
    [JsonConverter(typeof(FlagEnumStringArraySafeConverter))]
    internal enum SharePermissionsDTO
    {
        [EnumMember(Value = "NONE")]
        None = 0,
        [EnumMember(Value = "WRITE")]
        Write = 1 << 0,
        [EnumMember(Value = "READ")]
        Read = 1 << 1,
        [EnumMember(Value = "MODIFY")]
        Modify = 1 << 2,
        [EnumMember(Value = "DELETE")]
        Delete = 1 << 3,
        [EnumMember(Value = "SHARE")]
        Share = 1 << 4,
    }
}
