// Stand-in for UXDivers.Grial's Badge: a small label showing a count or short text.
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public class Badge : Label
    {
        public Badge()
        {
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
        }
    }
}
