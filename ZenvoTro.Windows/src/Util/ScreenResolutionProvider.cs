/*
 * Returns the virtual screen's size across all monitors, truncating WPF's double values to
 * integers.
 */
using System.Windows;
using ZenvoTro.Util;

namespace ZenvoTro.Windows.Util
{
	public class ScreenResolutionProvider : IScreenResolutionProvider
	{
		public (int Width, int Height) GetVirtualScreenResolution()
		{
			return ((int)SystemParameters.VirtualScreenWidth, (int)SystemParameters.VirtualScreenHeight);
		}
	}
}
