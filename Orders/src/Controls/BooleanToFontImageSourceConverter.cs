using System;
using System.Globalization;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// Gives a font icon for a toolbar item: the True* glyph, font and size for true, the False*
    /// ones otherwise, and no image when that glyph is empty.
    /// </summary>
    public class BooleanToFontImageSourceConverter : IValueConverter
    {
        public string TrueGlyph { get; set; }

        public string FalseGlyph { get; set; }

        public string TrueFamilyFont { get; set; }

        public string FalseFamilyFont { get; set; }

        public double TrueSize { get; set; } = 24;

        public double FalseSize { get; set; } = 24;

        public Color TrueColor { get; set; } = Color.Default;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isTrue = value is bool b && b;
            var glyph = isTrue ? TrueGlyph : FalseGlyph;
            if (string.IsNullOrEmpty(glyph))
            {
                return null;
            }

            return new FontImageSource
            {
                Glyph = glyph,
                FontFamily = isTrue ? TrueFamilyFont : FalseFamilyFont,
                Size = isTrue ? TrueSize : FalseSize,
                Color = isTrue ? TrueColor : Color.Default
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
