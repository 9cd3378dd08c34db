/*
 * Converts between a WPF Color and hue, saturation and value, with hue in degrees. The conversion
 * from RGB computes hue exactly as HSLColor does, and ToColor uses the six-sector formula, always
 * producing an opaque color.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace ZenvoTro.Windows.Util
{
	/// <summary>
	/// Immutable HSV Color (Hue Saturation Value).
	/// Hue is in degrees, the other values are from 0 to 1
	/// </summary>
	public struct HSVColor
	{
		public HSVColor(double h, double s, double v)
			: this()
		{
			Hue = h;
			Saturation = s;
			Value = v;
		}

		public double Hue { get; }
		public double Saturation { get; }
		public double Value { get; }

		public static explicit operator HSVColor(Color rgb)
		{
			var r = rgb.R / 255.0;
			var g = rgb.G / 255.0;
			var b = rgb.B / 255.0;

			var v = new[] { r, g, b }.Max();
			var c = v - new[] { r, g, b }.Min();

			double h;

			// Hue spans -60 to 300, and it is negative when red is the largest channel and blue is
			// greater than green.
			if (c == 0)
				h = 0;
			else if (v == r)
				h = 60 * (g - b) / c;
			else if (v == g)
				h = 60 * (b - r) / c + 120;
			else
				h = 60 * (r - g) / c + 240;

			double s;

			// For black, v is zero, so saturation is set to 0 rather than dividing by zero.
			if (v == 0)
				s = 0;
			else
				s = c / v;

			return new HSVColor(h, s, v);
		}

		public Color ToColor()
		{
			double r, g, b;

			// A value of zero or below gives black whatever the hue; a saturation of zero or below
			// gives grey at Value.
			if (Value <= 0)
			{
				r = g = b = 0;
			}
			else
			{
				if (Saturation <= 0)
					r = g = b = Value;
				else
				{
					var hue = Hue / 60;
					// i is the 60-degree sector and f the position inside it; for hue 90 with S =
					// V = 1, i = 1, f = 0.5, p = 0, q = 0.5, giving (0.5, 1, 0).
					var i = (int)Math.Floor(hue);
					var f = hue - i;
					var p = Value * (1 - Saturation);
					var q = Value * (1 - (Saturation * f));
					var t = Value * (1 - Saturation * (1 - f));

					switch (i)
					{
						case 0:
						case 6:
							r = Value;
							g = t;
							b = p;
							break;
						case 1:
							r = q;
							g = Value;
							b = p;
							break;

						case 2:
							r = p;
							g = Value;
							b = t;
							break;

						case 3:
							r = p;
							g = q;
							b = Value;
							break;

						case 4:
							r = t;
							g = p;
							b = Value;
							break;

						// Case -1 covers the negative hues that come from the RGB conversion; for
						// example -30 gives i = -1, f = 0.5 and (V, p, q) = (1, 0, 0.5).
						case -1:
						case 5:
							r = Value;
							g = p;
							b = q;
							break;

						// A hue outside -60 to 420 falls back to grey at Value.
						default:
							r = g = b = Value;
							break;
					}
				}
			}

			// The cast truncates, so 0.5 becomes 127, and Clamp bounds results from out-of-range
			// saturation or value.
			return new Color
			{
				A = 255,
				R = this.Clamp((int)(r * 255)),
				G = this.Clamp((int)(g * 255)),
				B = this.Clamp((int)(b * 255))
			};
		}

		private byte Clamp(int i)
		{
			if (i < 0)
				return 0;
			if (i > 255)
				return 255;
			return (byte)i;
		}
	}
}
