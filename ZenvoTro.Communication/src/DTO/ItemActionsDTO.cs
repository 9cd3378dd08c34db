/*
 * Bit set of item actions, with each member on its own bit from 0x1 up to 0x04000000; the
 * EnumMember strings are the wire names used by the flag converter named on the type.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ZenvoTro.Core;

namespace ZenvoTro.Communication.DTO
{
    [Flags]
    [JsonConverter(typeof(FlagEnumStringArraySafeConverter))]
    internal enum ItemActionsDTO
    {
        /// <summary>
        /// None (0) has no wire string; an item with no actions holds this value.
        /// </summary>
        None            = 0x00000000,
        [EnumMember(Value = "CREATE_FOLDER")]
        CreateFolder    = 0x00000001,
        [EnumMember(Value = "CREATE_MEMO")]
        CreateMemo      = 0x00000002,
        [EnumMember(Value = "DELETE")]
        Delete          = 0x00000004,
        /// <summary>
        /// Combining flags adds their bits: Download (0x8) with View (0x00200000) gives 0x00200008.
        /// </summary>
        [EnumMember(Value = "DOWNLOAD")]
        Download        = 0x00000008,
        /// <summary>
        /// The member is EditFavorites while its wire string is EDIT_FAVORITE, so renaming the
        /// member leaves the JSON unchanged.
        /// </summary>
        [EnumMember(Value = "EDIT_FAVORITE")]
        EditFavorites   = 0x00000010,
        [EnumMember(Value = "EDIT_PROPERTIES")]
        EditProperties  = 0x00000020,
        [EnumMember(Value = "EASYTRANSFER_EDIT")]
        EasyTransferEdit = 0x00000040,
        [EnumMember(Value = "LOCK")]
        Lock            = 0x00000080,
        [EnumMember(Value = "COPY")]
        Copy            = 0x00000100,
        [EnumMember(Value = "MOVE")]
        Move            = 0x00000200,
        [EnumMember(Value = "MOVE_TARGET")]
        MoveTarget      = 0x00000400,
        [EnumMember(Value = "OFFICE365_EDIT")]
        Office365Edit   = 0x00000800,
        [EnumMember(Value = "OFFICE365_VIEW")]
        Office365View   = 0x00001000,
        [EnumMember(Value = "PRINT")]
        Print           = 0x00002000,
        [EnumMember(Value = "RENAME")]
        Rename          = 0x00004000,
        [EnumMember(Value = "SHARE_CLASSIC")]
        ShareClassic    = 0x00008000,
        [EnumMember(Value = "SHARE_COLLABORATIVE")]
        ShareCollaborative = 0x00010000,
        [EnumMember(Value = "SHARE_DROP_BOX")]
        ShareDropBox    = 0x00020000,
        [EnumMember(Value = "SHARE_VIEW_ONLY")]
        ShareViewOnly   = 0x00040000,
        [EnumMember(Value = "UNLOCK")]
        Unlock          = 0x00080000,
        [EnumMember(Value = "UPLOAD")]
        Upload          = 0x00100000,
        [EnumMember(Value = "VIEW")]
        View            = 0x00200000,
        [EnumMember(Value = "GENERATE_LINK")]
        GenerateLink    = 0x00400000,
        [EnumMember(Value = "ADD_BUSINESS_DATA")]
        AddBusinessData = 0x00800000,
        [EnumMember(Value = "CREATE_ACCESS")]
        CreateAccess    = 0x01000000,
        [EnumMember(Value = "PROPERTIES")]
        Properties      = 0x02000000,
        /// <summary>
        /// The highest bit used is 26, which leaves four more positive single-bit values (bits 27
        /// to 30) before the int sign bit.
        /// </summary>
        [EnumMember(Value = "APPLY_BUSINESS_DATA_PROFILE")]
        ApplyBusinessDataProfile = 0x04000000
    }
}
