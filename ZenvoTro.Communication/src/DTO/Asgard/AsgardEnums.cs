/*
 * Enums for user records exchanged as JSON, each bound to the converter named on its attribute,
 * with wire strings given by the EnumMember values.
 */
using Newtonsoft.Json;
using ZenvoTro.Core;
using System;
using System.Runtime.Serialization;

namespace ZenvoTro.Communication.DTO.Asgard
{
    [JsonConverter(typeof(FailSafeStringEnumConverter))]
    internal enum UserStatusDTO
    {
        /// <summary>
        /// Unknown is 0, so it is also the value of an unset field.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "INTERNAL")]
        Internal,
        [EnumMember(Value = "PENDING")]
        Pending,
        [EnumMember(Value = "CLOSED")]
        Closed,
        [EnumMember(Value = "SUSPENDED")]
        Suspended,
        [EnumMember(Value = "OPEN")]
        Open,
    }

    [JsonConverter(typeof(FailSafeStringEnumConverter))]
    internal enum UserTypeDTO
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "USER")]
        User,
        [EnumMember(Value = "CONTACT")]
        Contact,
        [EnumMember(Value = "SUBSTITUTE")]
        Substitute,
        [EnumMember(Value = "ADMINISTRATOR")]
        Administrator,
        [EnumMember(Value = "SUPERVISOR")]
        Supervisor,
        [EnumMember(Value = "RESELLER")]
        Reseller,
        [EnumMember(Value = "CLIENT")]
        Client,
        [EnumMember(Value = "SUPPORT")]
        Support
    }

    [JsonConverter(typeof(FailSafeStringEnumConverter))]
    internal enum UserVisibilityDTO
    {
        /// <summary>
        /// None has no EnumMember string and, being 0, is the default value.
        /// </summary>
        None = 0,
        [EnumMember(Value = "PUBLIC")]
        Public,
        [EnumMember(Value = "PRIVATE")]
        Private
    }
    /// <summary>
    /// RightsDTO is a bit set: Edit is 1 and Delete is 2, so both together are 3.
    /// </summary>
    [Flags]
    [JsonConverter(typeof(FlagEnumStringArraySafeConverter))]
    internal enum RightsDTO
    {
        None   = 0,
        [EnumMember(Value = "EDIT")]
        Edit   = 1 << 0,
        [EnumMember(Value = "DELETE")]
        Delete = 1 << 1,
        /// <summary>
        /// ~0 sets every bit (value -1), so All contains Edit, Delete and any bit added later.
        /// </summary>
        All    = ~0
    }
}
