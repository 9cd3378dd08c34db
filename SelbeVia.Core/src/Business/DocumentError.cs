/*
 * Codes for why a document could not be handled; None is zero and so the default.
 */
namespace SelbeVia.Core.Business
{
	public enum DocumentError
	{
		None = 0,
		Unknown = 1,
		UnauthorizedAccess = 2,
		FileNotFound = 3,
		NotSupported = 4,
		IO = 5
	}
}
