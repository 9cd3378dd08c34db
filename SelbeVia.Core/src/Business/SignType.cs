/*
 * Signature formats; PAdES is zero and so the default, and Unused lacks the EnumMember name the
 * others carry.
 */
using System.Runtime.Serialization;

namespace SelbeVia.Core.Business
{
    public enum SignType
	{
        [EnumMember(Value = "PAdES")]
        PAdES = 0,

        [EnumMember(Value = "XAdES")]
        XAdES = 1,

        [EnumMember(Value = "CAdES")]
        CAdES = 2,

        Unused = 3
	}
}
