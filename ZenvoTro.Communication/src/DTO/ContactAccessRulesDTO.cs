/*
 * Two flag sets for contact sharing and access, each handled in JSON by the flag converter named
 * on its type; values are powers of two, so members combine.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZenvoTro.Core;

namespace ZenvoTro.Communication.DTO
{
    [Flags]
    [JsonConverter(typeof(FlagEnumStringArraySafeConverter))]
    internal enum AllowedSharingTypesDTO
    {
        [EnumMember(Value = "NONE")]
        None = 0x0,
        [EnumMember(Value = "MAIL")]
        Mail = 0x1,
        [EnumMember(Value = "LINK")]
        Link = 0x2,
        [EnumMember(Value = "COLLABORATIVE")]
        Collaborative = 0x4,
        /// <summary>
        /// All is ~0, with every bit set, and has no wire string of its own.
        /// </summary>
        All = ~0
    }

    [Flags]
    [JsonConverter(typeof(FlagEnumStringArraySafeConverter))]
    internal enum ContactAccessRulesDTO
    {
        [EnumMember(Value = "NONE")]
        None = 0x0,
        /// <summary>
        /// Read is 1 and Write is 2 here, the reverse of SharePermissionsDTO, so a numeric cast
        /// between the two types swaps them.
        /// </summary>
        [EnumMember(Value = "READ")]
        Read = 0x1,
        [EnumMember(Value = "WRITE")]
        Write = 0x2,
        [EnumMember(Value = "MODIFY")]
        Modify = 0x4,
        [EnumMember(Value = "DELETE")]
        Delete = 0x8,
        [EnumMember(Value = "SHARE")]
        Share = 0x10,
        [EnumMember(Value = "PRINT")]
        Print = 0x20
    }
}
