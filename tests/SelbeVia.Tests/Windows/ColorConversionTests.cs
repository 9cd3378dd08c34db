using System.Windows.Media;
using Xunit;
using ZenvoTro.Windows.Util;

namespace SelbeVia.Tests.Windows
{
    public class ColorConversionTests
    {
        private static Color Rgb(byte r, byte g, byte b) => new Color { A = 255, R = r, G = g, B = b };

        [Fact]
        public void HsvOfPureRedIsFullySaturated()
        {
            var hsv = (HSVColor)Rgb(255, 0, 0);

            Assert.Equal(0, hsv.Hue);
            Assert.Equal(1, hsv.Saturation);
            Assert.Equal(1, hsv.Value);
        }

        [Theory]
        [InlineData(255, 0, 255)]
        [InlineData(128, 128, 128)]
        [InlineData(0, 0, 0)]
        public void HsvGivesBackTheColorItWasMadeFrom(byte r, byte g, byte b)
        {
            var color = ((HSVColor)Rgb(r, g, b)).ToColor();

            Assert.Equal(Rgb(r, g, b), color);
        }

        [Theory]
        [InlineData(255, 0, 0, 0, 1, 0.5)]
        [InlineData(255, 255, 255, 0, 0, 1)]
        [InlineData(0, 0, 255, 240, 1, 0.5)]
        [InlineData(128, 255, 128, 120, 1, 0.75)]
        public void HslOfColor(byte r, byte g, byte b, double hue, double saturation, double lightness)
        {
            var hsl = (HSLColor)Rgb(r, g, b);

            Assert.Equal(hue, hsl.Hue, 2);
            Assert.Equal(saturation, hsl.Saturation, 2);
            Assert.Equal(lightness, hsl.Lightness, 2);
        }
    }
}
