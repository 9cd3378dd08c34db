/*
 * Loads an image file into a fully decoded BitmapImage.
 */
using System.IO;
using System.Windows.Media;

namespace ZenvoTro.Windows.Util.Images
{
	public static class ImageExtensions
	{
		public static ImageSource CreateImageSource(this string imagePath)
		{
			var image = new System.Windows.Media.Imaging.BitmapImage();
			using (var fileStream = File.OpenRead(imagePath))
			{
				image.BeginInit();
				image.StreamSource = fileStream;
				// With OnLoad, EndInit reads the whole stream, so the image stays usable after the
				// using block closes the file.
				image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
				image.EndInit();
			}

			return image;
		}
	}
}
