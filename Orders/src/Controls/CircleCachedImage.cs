/*
 * Adds two bindable properties, BorderSize and BorderColor, to the FFImageLoading CachedImage. The
 * class only stores their values in the bindable property system and does no drawing of its own.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A cached image shown in a circle, with a border around it.
    /// </summary>
    public class CircleCachedImage : CachedImage
    {
        /// <summary>
        /// The default is written as 0d because BindableProperty.Create rejects a default whose
        /// type does not match the declared double.
        /// </summary>
        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(double), typeof(CircleCachedImage), 0d);

        /// <summary>
        /// Color.Default is the default, so the border color stays unset until a caller gives one.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleCachedImage), Color.Default);

        public double BorderSize
        {
            get => (double)GetValue(BorderSizeProperty);
            set => SetValue(BorderSizeProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
