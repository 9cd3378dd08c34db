/*
 * Lists the states a collect can report, each mapped by EnumMember to the upper-case string used
 * when serializing.
 */
using System.Runtime.Serialization;

namespace SelbeVia.Core.Business
{
	public enum CollectStatus
	{
		/// <summary>
		/// Members carry no explicit numbers, so their integer values follow declaration order from
		/// zero; inserting a member shifts every later value.
		/// </summary>
		[EnumMember(Value = "CREATED")]
		Created,

		[EnumMember(Value = "BEING_PROCESSED")]
		BeingProcessed,

		[EnumMember(Value = "CANCELLED")]
		Cancelled,

		[EnumMember(Value = "FAILED")]
		Failed,

		[EnumMember(Value = "SIGNED")]
		Signed,

		[EnumMember(Value = "CLOSED")]
		Closed,

		[EnumMember(Value = "COMPLETE")]
		Complete,

		[EnumMember(Value = "GET_SIGNED_DOCUMENT_FAILED")]
		GetSignedDocumentFailed,

        [EnumMember(Value = "GET_SIGNED_DOCUMENT_OK")]
        GetSignedDocumentOk,

        [EnumMember(Value = "CALLBACK_SEND_PROCESSING")]
        CallbackSendProcessing,

		[EnumMember(Value = "CALLBACK_FAILED")]
		CallbackFailed,

		[EnumMember(Value = "CALLBACK_SEND_OK")]
		CallbackSendOk
	}
}
