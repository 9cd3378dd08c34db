/*
 * Error codes that a sign server failure can carry, each mapped by EnumMember to the upper-case
 * string used in serialized form.
 */
using System.Runtime.Serialization;

namespace SelbeVia.Core.Exceptions
{
	public enum SignServerExceptionCode
	{
		/// <summary>
		/// Unknown is -1, so the enum's default value of zero is ServerError rather than Unknown;
		/// an unset code therefore reads as a server error.
		/// </summary>
		[EnumMember(Value = "UNKNOWN")]
		Unknown = -1,

		[EnumMember(Value = "SERVER_ERROR")]
		ServerError = 0,

		[EnumMember(Value = "SIGN_API_CONNECTION")]
		SignApiConnection = 1,

		/// <summary>
		/// The C# member name is spelled out in full while its serialized value keeps the short
		/// "DN_UNKNOWN" form.
		/// </summary>
		[EnumMember(Value = "DN_UNKNOWN")]
		DistinguishedNameUnknown = 2,

		[EnumMember(Value = "APP_CODE_UNKNOWN")]
		AppCodeUnknown = 3,

		[EnumMember(Value = "COLLECT_UNKNOWN")]
		CollectUnknown = 4,

		[EnumMember(Value = "COLLECT_NOT_READY")]
		CollectNotReady = 5,

		[EnumMember(Value = "ACCOUNT_LOCKED")]
		AccountLocked = 6,

		[EnumMember(Value = "UNSUPPORTED_DOCUMENT_KIND")]
		UnsupportedDocumentKind = 7,

		[EnumMember(Value = "FOLDER_ID_UNKNOWN")]
		FolderIdUnknown = 8,

		[EnumMember(Value = "DOCUMENT_ID_UNKNOWN")]
		DocumentIdUnknown = 9,

		[EnumMember(Value = "DIGEST_ID_UNKNOWN")]
		DigestIdUnknown = 10,

		[EnumMember(Value = "DIGEST_CALCULATION_FAILED")]
		DigestCalculationFailed = 11,

		[EnumMember(Value = "ERROR_DOWNLOAD_BINARY")]
		ErrorDownloadBinary = 12,

		[EnumMember(Value = "MISSING_DOWNLOAD_PARAMS")]
		MissingDownloadParams = 13,

		[EnumMember(Value = "EXTERNAL_DOWNLOAD")]
		ExternalDownload = 14,

		[EnumMember(Value = "EXTERNAL_CALLBACK")]
		ExternalCallback = 15,

		[EnumMember(Value = "FOLDER_ID_GENERATION")]
		FolderIdGeneration = 16
	}
}
