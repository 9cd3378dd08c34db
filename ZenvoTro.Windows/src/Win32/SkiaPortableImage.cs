/*
 * Wraps a SkiaSharp SKImage as a PortableImage, built either from a System.Drawing Icon or from an
 * encoded image stream. Both factories return null instead of an image when Skia yields none.
 */
using System.Drawing;
using System.IO;
using ZenvoTro.Core;
using SkiaSharp;
using SkiaSharp.Views.Desktop;

namespace ZenvoTro.Windows.Win32
{
    internal class SkiaPortableImage : PortableImage<SKImage>
    {
        public static SkiaPortableImage Create(Icon icon)
        {
            // The intermediate bitmaps are disposed when the method ends, after the SKImage has
            // been made from them.
            using var bitmap = icon.ToBitmap();
            using var skBitmap = bitmap.ToSKBitmap();
            SKImage skImage = SKImage.FromBitmap(skBitmap);
            return skImage != null ? new SkiaPortableImage(skImage) : null;
        }
        
        public static SkiaPortableImage Create(Stream stream)
        {
            using SKBitmap imageBitmap = SKBitmap.Decode(stream);
            SKImage skImage = null;

            if (imageBitmap != null)
            {
                skImage = SKImage.FromBitmap(imageBitmap);
            }

            return skImage != null ? new SkiaPortableImage(skImage) : null;
        }
        
        protected SkiaPortableImage(SKImage native) : base(native)
        {
        }
    }
}
