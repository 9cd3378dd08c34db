/*
 * Notification frequencies written to JSON as their EnumMember strings by StringEnumConverter;
 * numbers are set explicitly, so reordering members does not change them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZenvoTro.Communication.DTO
{
    [JsonConverter(typeof(StringEnumConverter))]
    internal enum NotificationRateDTO
    {
        [EnumMember(Value = "NEVER")]
        Never = 0,
        [EnumMember(Value = "HOURLY")]
        Hourly = 1,
        [EnumMember(Value = "DAILY")]
        Daily = 2,
        [EnumMember(Value = "WEEKLY")]
        Weekly = 3,
        [EnumMember(Value = "MONTHLY")]
        Monthly = 4,
        [EnumMember(Value = "ASAP")]
        ASAP = 5
    }
}
