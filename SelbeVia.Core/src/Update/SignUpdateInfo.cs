/*
 * Update information extended with a download address and an up-to-date flag.
 */
using ZenvoTro.Core.Business;

namespace SelbeVia.Core.Update
{
	public class SignUpdateInfo : UpdateInfo
	{
		public string DownloadUrl { get; set; }
		public bool UpToDate { get; set; }
	}
}
