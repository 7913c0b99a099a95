using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A small count or notice: a label with padding and centered text; its colors are set by
    /// the user.
    /// </summary>
    public class Badge : Label
    {
        public Badge()
        {
            Padding = new Thickness(6, 2);
            FontSize = 12;
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
        }
    }
}
