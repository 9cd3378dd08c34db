/*
 * Converts a WPF Color to hue, saturation and lightness, ignoring alpha, with hue in degrees.
 */
using System.Linq;
using System.Windows.Media;

namespace ZenvoTro.Windows.Util
{
	/// <summary>
	/// Immutable HSL Color (Hue Saturation Lightness).
	/// Hue is in degrees, the other values are from 0 to 1
	/// </summary>
	public struct HSLColor
	{
		public HSLColor(double h, double s, double l)
			: this()
		{
			Hue = h;
			Saturation = s;
			Lightness = l;
		}

		public double Hue { get; }
		public double Saturation { get; }
		public double Lightness { get; }

		public static explicit operator HSLColor(Color rgb)
		{
			var r = rgb.R / 255.0;
			var g = rgb.G / 255.0;
			var b = rgb.B / 255.0;

			var v = new[] { r, g, b }.Max();
			// v is the largest channel and c, the chroma, is the largest minus the smallest.
			var c = v - new[] { r, g, b }.Min();

			double h;

			if (c == 0)
			{
				h = 0;
			}
			else if (v == r)
			{
				// Hue is not wrapped: when red is largest and blue exceeds green it is negative,
				// for example (1, 0, 0.5) gives -30.
				h = 60 * (g - b) / c;
			}
			else if (v == g)
			{
				h = 60 * (b - r) / c + 120;
			}
			else
			{
				h = 60 * (r - g) / c + 240;
			}

			double s;
			// Lightness is the midpoint of the largest and smallest channel; pure red gives l =
			// 0.5 and s = 1 / 1 = 1.
			var l = (v + (v - c)) / 2;

			if (c == 0)
			{
				s = 0.0;
			}
			else if (l <= 0.5)
			{
				s = c / (2 * l);
			}
			else
			{
				s = c / (2 - (2 * l));
			}

			return new HSLColor(h, s, l);
		}
	}
}
