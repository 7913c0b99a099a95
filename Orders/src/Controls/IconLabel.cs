using Xamarin.Forms;

namespace Orders
{
    internal static class IconLabel
    {
        /// <summary>
        /// A label showing an icon-font glyph (the app's IconsFontFamily resource).
        /// </summary>
        internal static Label Create(double fontSize)
        {
            var label = new Label { FontSize = fontSize, VerticalOptions = LayoutOptions.Center };
            label.SetDynamicResource(Label.FontFamilyProperty, "IconsFontFamily");
            return label;
        }
    }
}
