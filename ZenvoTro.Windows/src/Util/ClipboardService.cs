/*
 * Puts text on the system clipboard through WPF's Clipboard class.
 */
using ZenvoTro.Util;

namespace ZenvoTro.Windows.Util
{
	public class ClipboardService : IClipboardService
	{
		public void SetText(string text)
		{
			System.Windows.Clipboard.SetText(text);
		}
	}
}
