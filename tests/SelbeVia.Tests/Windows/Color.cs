// Stands in for WPF's System.Windows.Media.Color, the RGB carrier of the linked colour conversions of
// ZenvoTro.Windows (Util/HSVColor.cs, Util/HSLColor.cs), which this net10.0 project cannot reference.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }
}
