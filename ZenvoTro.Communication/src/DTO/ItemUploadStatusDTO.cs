/*
 * Upload state flags for an item; values are bits, so Uploading with Lock is 3, and NONE is the
 * wire string for 0.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ZenvoTro.Core;

namespace ZenvoTro.Communication.DTO
{
    [Flags]
    [JsonConverter(typeof(FlagEnumStringArraySafeConverter))]
    internal enum ItemUploadStatusDTO
    {
        [EnumMember(Value = "NONE")]
        None = 0,
        [EnumMember(Value = "UPLOADING")]
        Uploading = 1,
        [EnumMember(Value = "LOCK")]
        Lock = 2,
        [EnumMember(Value = "COMPLETE")]
        Complete = 4
    }
}
