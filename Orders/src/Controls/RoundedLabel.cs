using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A label drawn on a rounded background (the video player's error message); the platform
    /// renderers round it.
    /// </summary>
    public class RoundedLabel : Label
    {
    }
}
